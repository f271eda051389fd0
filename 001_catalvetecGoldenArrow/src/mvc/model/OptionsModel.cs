/*
 * Keeps the sound and music on/off settings as named values in the DataObject base store, and both
 * start enabled.
 */
using System.Runtime.Serialization;
using ca.talvetec.data;

namespace ca.talvetec.GoldenArrow.mvc.model
{
    [DataContract]
    public class OptionsModel : DataObject
    {
        /// <summary>
        /// Only SoundEnabled carries DataMember, so it alone takes part in data-contract
        /// serialization.
        /// </summary>
        [DataMember]
        public bool SoundEnabled
        {
            get { return (bool)GetValue( "SoundEnabled"); }
            set { SetValue( "SoundEnabled", value); }
        }
        
        public bool MusicEnabled
        {
            get { return (bool)GetValue( "MusicEnabled"); }
            set { SetValue( "MusicEnabled", value); }
        }

        public OptionsModel()
        {
            SoundEnabled = true;
            MusicEnabled = true;
        }
    }
}
