/*
 * Tests AppModel's locale switching, the supported-orientation event and UserDataModel
 * serialization. The locale and orientation tests create a FrameworkData, which hands the
 * fixture's graphics manager to AppModel.Instance, and construct an App before they dispatch any
 * event. They put back what they change on shared state (the supported-locale list, the current
 * culture, the window orientations) so the singleton and the culture are left as they were found.
 * The user-data test needs no graphics: it checks an in-memory byte round trip, then a write and
 * read through StreamLoader.
 */
namespace ca.talvetec.tests.framework
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using ca.talvetec.data;
    using ca.talvetec.io;
    using ca.talvetec.io.storage;
    using ca.talvetec.mvc;
    using ca.talvetec.mvc.events.config;
    using ca.talvetec.mvc.events.device;
    using ca.talvetec.mvc.model;
    using Microsoft.Xna.Framework;
    using Xunit;

    /// <summary>
    /// Tests in the Graphics collection run one after another and receive the same GraphicsFixture,
    /// which matters because each of them changes AppModel.Instance.
    /// </summary>
    [Collection("Graphics")]
    public class AppModelTest
    {
        private readonly GraphicsFixture mFixture;

        public AppModelTest(GraphicsFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void SetLocalePicksTheSupportedLocaleAndImportsItsStrings()
        {
            using (FrameworkData data = new FrameworkData(mFixture))
            {
                // The App is built only for what its constructor does; the instance itself is not
                // kept.
                new App();
                // The same Locale object is read after every dispatch, so these assertions check
                // that SetLocaleEvent updates it in place.
                Locale locale = AppModel.Instance.Locale;
                AppModel.Instance.SupportedLocale.Clear();
                // The English file shows the parsing rules checked below: a line starting with '#'
                // is skipped, and a value is split at the first '=' only, so "title=A=B" gives
                // "A=B".
                AppModel.Instance.SupportedLocale.Add(new SupportedLocaleModel(data.Text("en.txt", "greeting=Hello\n# note=skipped\ntitle=A=B\n"), "en"));
                AppModel.Instance.SupportedLocale.Add(new SupportedLocaleModel(data.Text("fr.txt", "greeting=Bonjour\n"), "fr"));

                new SetLocaleEvent("fr").Dispatch();
                Assert.Equal("fr", locale.LocaleCode);
                Assert.Equal("Bonjour", locale.GetValue("greeting"));
                // French has no "title" key and the English value is gone, so switching replaces
                // the strings rather than merging them.
                Assert.Null(locale.GetValue("title"));

                // No match: the first supported locale.
                new SetLocaleEvent("xx").Dispatch();
                Assert.Equal("en", locale.LocaleCode);
                Assert.Equal("A=B", locale.GetValue("title"));
                Assert.Null(locale.GetValue("# note"));

                // No code: the culture's language.
                CultureInfo culture = CultureInfo.CurrentCulture;
                try
                {
                    // With a null code, fr-CA's language "fr" is the one matched; the finally
                    // block restores the culture even if Dispatch throws.
                    CultureInfo.CurrentCulture = new CultureInfo("fr-CA");
                    new SetLocaleEvent(null).Dispatch();
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                Assert.Equal("Bonjour", locale.GetValue("greeting"));
                // Cleared so no later test sees locale files whose folder is deleted when data is
                // disposed.
                AppModel.Instance.SupportedLocale.Clear();
            }
        }

        [Fact]
        public void PortraitOrLandscapeSupportsBoth()
        {
            using (new FrameworkData(mFixture))
            {
                new App();
                DisplayOrientation before = mFixture.Graphics.SupportedOrientations;
                // The event changes the GraphicsDeviceManager, so it is dispatched inside Invoke,
                // like the read and the restore around it.
                mFixture.Invoke(() => new SupportedDeviceOrientationEvent(SupportedDeviceOrientationEvent.SupportedOrientation.PortraitOrLandscape).Dispatch());
                DisplayOrientation both = mFixture.Graphics.SupportedOrientations;
                mFixture.Invoke(() => { mFixture.Graphics.SupportedOrientations = before; mFixture.Graphics.ApplyChanges(); });
                // The assertion comes after the restore, so a failure cannot leave the window's
                // orientations changed; PortraitOrLandscape gives Portrait and LandscapeLeft only.
                Assert.Equal(DisplayOrientation.Portrait | DisplayOrientation.LandscapeLeft, both);
            }
        }

        [Fact]
        public void UserDataRoundTripsThroughBytesAndStorage()
        {
            // The types of the stored values beyond the model itself: DataObject for "Options" and
            // int[] for "Scores".
            List<Type> knownTypes = new List<Type> { typeof(DataObject), typeof(int[]) };
            UserDataModel model = new UserDataModel();
            model.Locale = "fr";
            DataObject options = new DataObject();
            options.SetValue("SoundEnabled", false);
            model.SetValue("Options", options);
            model.SetValue("Scores", new int[] { 5, 9, 0 });

            byte[] bytes = UserDataModel.Serialize(model, knownTypes);
            UserDataModel copy = UserDataModel.Deserialize(new MemoryStream(bytes), knownTypes);
            Assert.Equal("fr", copy.Locale);
            Assert.False((bool)((DataObject)copy.GetValue("Options")).GetValue("SoundEnabled"));
            Assert.Equal(new int[] { 5, 9, 0 }, copy.GetValue("Scores"));

            // Without the known types nothing comes back, and an unknown type gives no bytes.
            Assert.Null(UserDataModel.Deserialize(bytes));
            // SupportedLocaleModel is not in knownTypes, so Serialize returns null instead of
            // throwing; bytes still holds the earlier model and is reused below.
            model.SetValue("Unknown", new SupportedLocaleModel("en.txt", "en"));
            Assert.Null(UserDataModel.Serialize(model, knownTypes));

            // Saved the way SaveUserDataCommand saves it, read back the way App reads it.
            string name = "UserData-" + Guid.NewGuid().ToString("N") + ".xml";
            try
            {
                Stream stream = StreamLoader.Create(name, true);
                stream.Write(bytes, 0, bytes.Length);
                // Closing before the file is reopened flushes the written bytes.
                stream.Close();

                Stream reader = StreamLoader.Open(name);
                UserDataModel saved = UserDataModel.Deserialize(reader, knownTypes);
                reader.Close();
                Assert.Equal("fr", saved.Locale);
                Assert.Equal(new int[] { 5, 9, 0 }, saved.GetValue("Scores"));
            }
            finally
            {
                // The GUID in the name keeps runs apart; the file is removed even when an
                // assertion fails.
                new IsolatedStorage().RemoveFile(name);
            }
        }
    }
}
