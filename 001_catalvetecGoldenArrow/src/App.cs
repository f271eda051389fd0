/*
 * Builds the app's starting state in one constructor pass. It copies config.xml into AppModel,
 * binds event names to command types, records trial and media status, and restores UserData.xml
 * before dispatching the saved locale. It then fills in default options and player objects, mutes
 * sound effects if sound is off, loads global resources, registers five scenes and requests the
 * menu. User data must be loaded before the locale event reads it, and scenes must be added before
 * the menu is requested.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using ca.talvetec.GoldenArrow.mvc.commands.app;
using ca.talvetec.GoldenArrow.mvc.model;
using ca.talvetec.GoldenArrow.scene;
using ca.talvetec.GoldenArrow.scene.menu;
using ca.talvetec.io;
using ca.talvetec.mvc.events.config;
using ca.talvetec.mvc.model;
using ca.talvetec.resource;
using ca.talvetec.xml;
using ca.talvetec.view.mvc;
using ca.talvetec.xna.view;

namespace ca.talvetec.GoldenArrow
{
    public class App : ca.talvetec.mvc.App
    {
        public App()
        {
            // A null result skips all config and locale setup, and construction carries on without
            // it.
            byte[] bytes = ResourceLoader.Open("ca/talvetec/template/resource/config.xml");
            if (bytes != null)
            {
                XmlNode xml = Xml.Load(Encoding.UTF8.GetString(bytes, 0, bytes.Length));
                if (xml != null)
                {
                    for (int i = 0; i < xml.NumAttributes; i++)
                    {
                        AppModel.Instance.Config.SetValue(xml.GetAttribute(i).Name, xml.GetAttribute(i).Value);
                    }

                    for (int i = 0; i < xml.NumChildren; i++)
                    {
                        XmlNode node = xml.GetChild(i);

                        // Only root children named SupportedLocale are read, and each of their
                        // children adds one locale from its Path and LocaleCode attributes.
                        if (node.Name == "SupportedLocale")
                        {
                            for (int j = 0; j < node.NumChildren; j++)
                            {
                                XmlNode child = node.GetChild(j);
                                AppModel.Instance.SupportedLocale.Add(new SupportedLocaleModel(child.GetAttributeValue("Path"), child.GetAttributeValue("LocaleCode")));
                            }
                        }
                    }
                }
            }

            // Each event's name picks its handler; LoadLevelEvent, for instance, passes
            // "LoadLevelEvent" to its base and so reaches LoadLevelCommand.
            Controller<string>.Set("AppActivatedEvent", typeof(AppActivatedCommand));
            Controller<string>.Set("AppClosingEvent", typeof(AppClosingCommand));
            Controller<string>.Set("AppDeactivatedEvent", typeof(AppDeactivatedCommand));
            Controller<string>.Set("AppUnhandledExceptionEvent", typeof(AppUnhandledExceptionCommand));
            Controller<string>.Set("LogEvent", typeof(LogCommand));
            Controller<string>.Set("ErrorEvent", typeof(ErrorCommand));
            Controller<string>.Set("SaveUserDataEvent", typeof(SaveUserDataCommand));
            Controller<string>.Set("LoadLevelEvent", typeof(LoadLevelCommand));

            // Check if the application is trial.
            LicenseInformation info = new LicenseInformation();
            AppModel.Instance.IsTrial = info.IsTrial();
            AppModel.Instance.CanControlMedia = MediaPlayer.GameHasControl;

            // Stops the screen from timing out and locking while no user input arrives.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            System.IO.Stream reader = StreamLoader.Open("UserData.xml");
            if (reader != null && reader.CanRead)
            {
                // SaveUserDataCommand writes with these same three known types, so the two lists
                // must match.
                List<System.Type> knownTypes = new List<System.Type>();
                knownTypes.Add(typeof(ca.talvetec.GoldenArrow.mvc.model.OptionsModel));
                knownTypes.Add(typeof(ca.talvetec.GoldenArrow.mvc.model.PlayerModel));
                knownTypes.Add(typeof(int[]));

                UserDataModel userData = UserDataModel.Deserialize(reader, knownTypes);
                if (userData != null)
                {
                    AppModel.Instance.UserData = userData;
                }
                reader.Close();
            }

            // Set locale info
            new SetLocaleEvent(AppModel.Instance.UserData.Locale).Dispatch();

            // Either model may still be null here, and Options.SoundEnabled is read just below.
            if (GoldenArrowModel.Instance.Options == null)
            {
                GoldenArrowModel.Instance.Options = new OptionsModel();
            }
            if (GoldenArrowModel.Instance.Player == null)
            {
                GoldenArrowModel.Instance.Player = new PlayerModel();
            }

            if (!GoldenArrowModel.Instance.Options.SoundEnabled)
            {
                SoundEffect.MasterVolume = 0;
            }

            // Load global resources.
            ResourceLoaderWorker worker = new ResourceLoaderWorker("ca/talvetec/GoldenArrow/resource/scene/global_resources.xml", null, AppModel.Instance.Resource);
            // Fills AppModel.Instance.Resource before any scene starts; SceneHelp takes its
            // SndButtonClick sound from there.
            worker.LoadSynchronous();

            // Each scene is registered under the name given to its base constructor, such as
            // "help" or "endRound", which LoadSceneEvent uses to select it.
            base.Add(new SceneLoading());
            base.Add(new SceneMenu());
            base.Add(new SceneHelp());
            base.Add(new SceneGame());
            base.Add(new SceneEndRound());

            new ca.talvetec.mvc.events.navigation.LoadSceneEvent("menu").Dispatch();
        }
    }
}
