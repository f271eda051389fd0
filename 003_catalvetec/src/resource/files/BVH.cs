/*
 * Reads and writes BVH motion-capture text. Load looks for the HIERARCHY and MOTION sections.
 * ReadHierarchy fills the bone tree recursively and appends one channel record per CHANNELS line
 * in file order, and ReadMotion then reads the frame values in that same record order, so the
 * hierarchy has to come first. Each bone's offset is stored with its parent's offset added, and
 * the y and z rotations are stored negated; Write undoes both. Write collects each bone's
 * animation, and WriteHierarchy writes the bones depth-first while recording their order and which
 * bones have position channels; every frame row follows that record.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

using ca.talvetec.animation;
using ca.talvetec.animation.skeleton;
using ca.talvetec.math;

namespace ca.talvetec.resource.files
{
	public static class BVH
	{
		/// <summary>
		/// Parses one ROOT or JOINT block into node. line is the header that was already read, or
		/// null to read the next line as the header. The bone name is everything after the first
		/// space, and the next line must be an opening brace, or parsing stops there.
		/// </summary>
		static void ReadHierarchy(StreamReader reader, string line, ca.talvetec.common.TreeNode<Bone> node, List<BVHChannel> bvhChannel)
		{
			if (line == null)
			{
				line = reader.ReadLine()?.Trim();
			}
			if (line != null)
			{
				if (line.StartsWith("ROOT") || line.StartsWith("JOINT"))
				{
					int i = line.IndexOf(" ");
					if (i != -1)
					{
						Bone bone = new Bone();
						bone.Name = line.Substring(i+1);
						node.Item = bone;
						
						line = reader.ReadLine()?.Trim();
						if (line != null && line == "{")
						{
							bool endSite = false;
							
							// Each pass reads one line. A JOINT recurses and consumes its own
							// block, and End Site sets endSite so that its brace and OFFSET are
							// skipped. The loop ends at a closing brace outside an end site, or at
							// the end of the input.
							while (true)
							{
								// End of end site
								if (endSite == true && line == "}")
								{
									endSite = false;
								}
								
								// every read after this, make sure its the first read
								line = reader.ReadLine()?.Trim();
								
								// joint definition
								if (endSite == false && line != null && line.StartsWith("JOINT"))
								{
									var child = new ca.talvetec.common.TreeNode<Bone>();
									child.Parent = node;
									ReadHierarchy(reader, line, child, bvhChannel);
								}
								
								// Offset
								else if (endSite == false && line != null && line.StartsWith("OFFSET"))
								{
									string[] offset = line.Replace('\t', ' ').Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);
									
									try
									{
										// Missing coordinates default to 0; a token that fails to
										// parse throws before SetPoint, so the offset stays
										// unchanged and no parent offset is added.
										bone.Offset.SetPoint( (offset.Length>1) ? Convert.ToDouble(offset[1], CultureInfo.InvariantCulture) : 0.0,
																(offset.Length>2) ? Convert.ToDouble(offset[2], CultureInfo.InvariantCulture) : 0.0,
																(offset.Length>3) ? Convert.ToDouble(offset[3], CultureInfo.InvariantCulture) : 0.0);
										
										if (node.Parent != null)
										{
											// Offsets build up down the chain: with a root at
											// 0,0,0, a child at 1,0,0 and a grandchild at 0,2,0,
											// the grandchild stores 1,2,0.
											bone.Offset += node.Parent.Item.Offset;
										}
									}
									catch
									{
										
									}
								}
								
								// Channel
								else if (endSite == false && line != null && line.StartsWith("CHANNELS"))
								{
									string[] channel = line.Replace('\t', ' ').Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);
									BVHChannel c = new BVHChannel(bone);
									
									try
									{
										// Tokens 0 and 1 are the keyword and the count, so the
										// names start at index 2; unknown names still take a slot,
										// which keeps later values in line.
										for (int k = 2; k < channel.Length; k++)
										{
											if (channel[k] == "Xposition")
											{
												c.Type.Add(BVHChannel.ChannelType.PosX);
											}
											else if (channel[k] == "Yposition")
											{
												c.Type.Add(BVHChannel.ChannelType.PosY);
											}
											else if (channel[k] == "Zposition")
											{
												c.Type.Add(BVHChannel.ChannelType.PosZ);
											}
											else if (channel[k] == "Xrotation")
											{
												c.Type.Add(BVHChannel.ChannelType.RotX);
											}
											else if (channel[k] == "Yrotation")
											{
												c.Type.Add(BVHChannel.ChannelType.RotY);
											}
											else if (channel[k] == "Zrotation")
											{
												c.Type.Add(BVHChannel.ChannelType.RotZ);
											}
											else
											{
												c.Type.Add(BVHChannel.ChannelType.Unknown);
											}
										}
										bvhChannel.Add(c);
									}
									catch
									{
										
									}
								}
								
								// Start of an end site
								else if (endSite == false && line != null && line == "End Site")
								{
									endSite = true;
								}
								
								// Hit a } while not inside a end site
								if (line != null && line != "}")
								{
									continue;
								}
								if (!endSite || line == null)
								{
									break;
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Each data line is one frame. Its values are dealt to the channel records in order, and
		/// each record has the KeyframeAnimation at the same index. A keyframe's time is frameTime
		/// times the number of frames that animation already holds: at 0.0333, the third frame gets
		/// 0.0666.
		/// </summary>
		static StoryboardSkeleton ReadMotion(StreamReader reader, List<BVHChannel> bvhChannel)
		{
			double frameTime = 0.0D;
			
			StoryboardSkeleton storyboardSkeleton = new StoryboardSkeleton();
			
			while (reader.EndOfStream == false)
			{
				string line = reader.ReadLine();
				
				// The declared frame count is ignored; the data lines decide how many frames there
				// are.
				if (line == null || line.StartsWith("Frames"))
				{
					
				}
				else if (line != null && line.StartsWith("Frame Time"))
				{
					try
					{
						// The value after the last space is parsed with the invariant culture; if
						// it is bad, frameTime keeps its current value.
						frameTime = Convert.ToDouble(line.Substring(line.LastIndexOf(' ')+1), CultureInfo.InvariantCulture);
					}
					catch
					{
					}
				}
				else if (line != null)
				{
					string[] data = line.Replace('\t', ' ').Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);
					
					// i walks the values and j the channel records. A short line stops early, and
					// the bones after it get no keyframe for that frame; extra values are ignored.
					for (int i = 0, j = 0; j < bvhChannel.Count && i < data.Length; j++)
					{
						KeyframeAnimation ani = null;
						if (j < storyboardSkeleton.Animation.Count)
						{
							ani = storyboardSkeleton.Animation[j];
						}
						else
						{
							ani = new KeyframeAnimation();
							storyboardSkeleton.Animation.Add(ani);
						}
						
						KeyframeBone keyframeBone = new KeyframeBone(frameTime*ani.Frames.Count);
						keyframeBone.BoneObject = bvhChannel[j].BoneObject;
						
						for (int k = 0; k < bvhChannel[j].Type.Count && i < data.Length; k++)
						{
							try
							{
								// Make sure all values have been read before continuing
								double d = Convert.ToDouble(data[i], CultureInfo.InvariantCulture);
								// The index advances only after a successful parse, so every later
								// slot tries an unparsable token again and the rest of the line is
								// left unset.
								i++;
								
								if (bvhChannel[j].Type[k] == BVHChannel.ChannelType.PosX)
								{
									keyframeBone.Translation.x = d;
								}
								else if (bvhChannel[j].Type[k] == BVHChannel.ChannelType.PosY)
								{
									keyframeBone.Translation.y = d;
								}
								else if (bvhChannel[j].Type[k] == BVHChannel.ChannelType.PosZ)
								{
									keyframeBone.Translation.z = d;
								}
								else if (bvhChannel[j].Type[k] == BVHChannel.ChannelType.RotX)
								{
									keyframeBone.Rotation.x = d;
								}
								else if (bvhChannel[j].Type[k] == BVHChannel.ChannelType.RotY)
								{
									keyframeBone.Rotation.y = -d;
								}
								else if (bvhChannel[j].Type[k] == BVHChannel.ChannelType.RotZ)
								{
									keyframeBone.Rotation.z = -d;
								}
							}
							catch
							{
								
							}
						}
						ani.Add(keyframeBone);
					}
				}
			}
			
			return storyboardSkeleton;
		}
		
		// Reads a BVH motion file.
		public static Skeleton Load(Stream stream)
		{
			Skeleton skeleton = new Skeleton();
			List<BVHChannel> bvhChannel = new List<BVHChannel>();
			StreamReader reader = new StreamReader(stream);
			
			while (reader.EndOfStream == false)
			{
				string line = reader.ReadLine()?.Trim();
				
				if (line == "HIERARCHY")
				{
					ReadHierarchy(reader, null, skeleton.RootBone, bvhChannel);
				}
				else if (line == "MOTION")
				{
					skeleton.Animation.AddStoryboard( ReadMotion(reader, bvhChannel) );
				}
			}
			
			return skeleton;
		}
		
		static string Number(double value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}
		
		// Whether any keyframe of the bone moves it, so its position channels must be written.
		static bool HasTranslation(KeyframeAnimation animation)
		{
			if (animation != null)
			{
				for (int i = 0; i < animation.Frames.Count; i++)
				{
					Point t = ((KeyframeBone)animation.Frames[i]).Translation;
					if (t.x != 0 || t.y != 0 || t.z != 0)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		// Writes a bone and its children, and lists the bones in the order of their channels.
		static void WriteHierarchy(StreamWriter writer, ca.talvetec.common.TreeNode<Bone> node, string indent, Dictionary<Bone, KeyframeAnimation> animation, List<Bone> order, List<bool> position)
		{
			Bone bone = node.Item;
			KeyframeAnimation ani;
			animation.TryGetValue(bone, out ani);
			
			// Load keeps each offset added to its parent's, so the file gets the difference.
			Point offset = node.Parent != null ? bone.Offset - node.Parent.Item.Offset : bone.Offset;
			// The root always gets position channels; other bones get them only if some frame
			// moves them.
			bool hasPosition = node.Parent == null || HasTranslation(ani);
			
			writer.WriteLine(indent + (node.Parent == null ? "ROOT " : "JOINT ") + bone.Name);
			writer.WriteLine(indent + "{");
			writer.WriteLine(indent + "\tOFFSET " + Number(offset.x) + " " + Number(offset.y) + " " + Number(offset.z));
			// Rotations are written in Z X Y order, and the frame loop writes the values in that
			// same order.
			writer.WriteLine(indent + "\tCHANNELS " + (hasPosition ? "6 Xposition Yposition Zposition " : "3 ") + "Zrotation Xrotation Yrotation");
			// order and position grow together, one entry per CHANNELS line, which is the column
			// order Load reads back.
			order.Add(bone);
			position.Add(hasPosition);
			
			for (int i = 0; i < node.NumChildren; i++)
			{
				WriteHierarchy(writer, node.GetChild(i), indent + "\t", animation, order, position);
			}
			
			// A leaf gets a zero End Site, whose offset Load skips.
			if (node.NumChildren == 0)
			{
				writer.WriteLine(indent + "\tEnd Site");
				writer.WriteLine(indent + "\t{");
				writer.WriteLine(indent + "\t\tOFFSET 0 0 0");
				writer.WriteLine(indent + "\t}");
			}
			writer.WriteLine(indent + "}");
		}
		
		// Writes a skeleton and its motion (the unnamed storyboard that Load adds) as BVH text.
		public static void Write(Stream stream, Skeleton skeleton)
		{
			StreamWriter writer = new StreamWriter(stream);
			writer.NewLine = "\n";
			
			Dictionary<Bone, KeyframeAnimation> animation = new Dictionary<Bone, KeyframeAnimation>();
			int numFrames = 0;
			double frameTime = 0.0;
			
			// Without this storyboard, numFrames stays 0, and only the hierarchy and an empty
			// motion header are written.
			Storyboard storyboard = skeleton.Animation.GetStoryboard(null);
			if (storyboard != null)
			{
				for (int i = 0; i < storyboard.Animation.Count; i++)
				{
					KeyframeAnimation ani = storyboard.Animation[i];
					if (ani.Frames.Count > 0)
					{
						// Each animation is keyed by the bone of its first keyframe; empty
						// animations are skipped, and a later animation for the same bone replaces
						// an earlier one.
						animation[((KeyframeBone)ani.Frames[0]).BoneObject] = ani;
						if (ani.Frames.Count > numFrames)
						{
							numFrames = ani.Frames.Count;
							// The frame count and frame time come from the longest animation, and
							// the time is the gap between its first two frames.
							frameTime = ani.Frames.Count > 1 ? ani.Frames[1].Time - ani.Frames[0].Time : 0.0;
						}
					}
				}
			}
			
			List<Bone> order = new List<Bone>();
			List<bool> position = new List<bool>();
			
			writer.WriteLine("HIERARCHY");
			WriteHierarchy(writer, skeleton.RootBone, "", animation, order, position);
			
			writer.WriteLine("MOTION");
			writer.WriteLine("Frames: " + numFrames);
			writer.WriteLine("Frame Time: " + Number(frameTime));
			
			for (int f = 0; f < numFrames; f++)
			{
				List<string> data = new List<string>();
				
				for (int j = 0; j < order.Count; j++)
				{
					KeyframeAnimation ani;
					KeyframeBone k = null;
					// A bone with no animation, or with too few frames, writes a fresh
					// KeyframeBone, so each row keeps one value per channel.
					if (animation.TryGetValue(order[j], out ani) && f < ani.Frames.Count)
					{
						k = (KeyframeBone)ani.Frames[f];
					}
					else
					{
						k = new KeyframeBone();
					}
					
					if (position[j])
					{
						data.Add(Number(k.Translation.x));
						data.Add(Number(k.Translation.y));
						data.Add(Number(k.Translation.z));
					}
					// Load turns the y and z rotations round, so they are turned back here.
					data.Add(Number(-k.Rotation.z));
					data.Add(Number(k.Rotation.x));
					data.Add(Number(-k.Rotation.y));
				}
				
				writer.WriteLine(string.Join(" ", data));
			}
			
			writer.Flush();
		}
		
		private class BVHChannel
		{
			public Bone BoneObject;
			public List<ChannelType> Type;
			
			public BVHChannel(Bone bone)
			{
				BoneObject = bone;
				Type = new List<ChannelType>();
			}
			
			public enum ChannelType
			{
				Unknown,
				PosX,
				PosY,
				PosZ,
				RotX,
				RotY,
				RotZ
			}
		}
		
	}
}
