/*
 * Builds a named StoryboardGroup from an XML node. It loads each direct child named storyboard
 * through StoryboardLoader in document order and ignores all other children.
 */
using ca.talvetec.xml;
using ca.talvetec.io;
using ca.talvetec.data;
using ca.talvetec.view;
using ca.talvetec.view.mvc;
using ca.talvetec.animation;

namespace ca.talvetec.resource
{
    public static class StoryboardGroupLoader
    {
        public static StoryboardGroup Load(XmlNode node, DataObject resource, ResourceLoaderWorker.OnUnknownDelegate OnUnknown)
        {
            StoryboardGroup group = new StoryboardGroup();
            group.Name = node.GetAttributeValue("name");

            for ( int i = 0 ; i < node.NumChildren ; i++ )
            {
                XmlNode child = node.GetChild(i);
                if ( child.Name == "storyboard" )
                {
                    // The resource store and the unknown-element callback pass unchanged to each
                    // storyboard load.
                    group.AddStoryboard(StoryboardLoader.Load(child, resource, OnUnknown));
                }
            }

            return group;
        }
    }
}
