/*
 * Runs ordered steps against one app installation and one server process, and each step builds on
 * the state the earlier ones left. The static constructor sets up a fresh data folder once and
 * routes the Android log into a shared writer, and xUnit hands every step the same Server fixture.
 * Steps act as a user would, through menu items, settings fields and restarts via Host. They then
 * wait for the outcome, read it from the tracked events and the log, and check the files that
 * reached the server folder and what storage holds. Choose counts earlier events before it picks
 * the item, so it waits for the new report and not an old one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.App;
using Android.Widget;
using ICSharpCode.SharpZipLib.Zip;
using SmartMeasure.Tests;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.Droid;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using Insights = Xamarin.Insights;

namespace Service.Tests
{
    /// <summary>
    /// Update, upload and the background check against the server stand-in, in one installation,
    /// step by step (the steps run in the order of their names).
    /// </summary>
    [TestCaseOrderer("SmartMeasure.Tests.ByName", "Service.Tests")]
    public class ServiceTests : IClassFixture<Server>
    {
        /// <summary>
        /// Written into the settings in Step1 and used as the folder name for this installation's
        /// exports and uploads on the server.
        /// </summary>
        const string Ticket = "T-1";
        const string DemoGuid = "{B0AC5B90-4305-4CFD-AD87-4863C96AC228}";
        const string RoofGuid = "{945F8941-7996-4D0B-B9AB-0795A96CE60D}";
        /// <summary>
        /// Collects the Android log for the whole class; Logged and the wait in Step1 search its
        /// text.
        /// </summary>
        static readonly StringWriter log = new StringWriter();
        readonly Server server;

        static ServiceTests()
        {
            SmartMeasure.Tests.AppTestHost.Init(Path.Combine(Path.GetTempPath(), "smartmeasure-service-" + Guid.NewGuid().ToString("N")));
            // Synchronized, so log writes from any thread go through one lock.
            Android.Util.Log.Writer = TextWriter.Synchronized(log);
        }

        /// <summary>
        /// Each step receives the same fixture instance, so files put on the server persist between
        /// steps.
        /// </summary>
        public ServiceTests(Server server)
        {
            this.server = server;
        }

        static T View<T>(int id) where T : Android.Views.View { return Host.Current.FindViewById<T>(id); }

        static Project Stored(string guid)
        {
            // Loads a new list from storage, so assertions see what was saved rather than the
            // in-memory provider list. Returns null when no project has that GUID.
            var stored = new Projects();
            stored.LoadMainList();
            return stored.SingleOrDefault(p => p.GUID == guid);
        }

        static int Logged(string text)
        {
            // The text is used as a regular expression pattern, and every match in the log so far
            // is counted.
            return System.Text.RegularExpressions.Regex.Matches(log.ToString(), text).Count;
        }

        static IDictionary<string, string> Tracked(string name, int index)
        {
            // Gives the properties of the index-th event with that name, or null when there are
            // not that many yet.
            lock (Insights.Tracked)
                return Insights.Tracked.Where(t => t.Key == name).Select(t => t.Value).ElementAtOrDefault(index);
        }

        /// <summary>The user picks the menu item on the main screen; the host runs until the outcome is reported.</summary>
        static IDictionary<string, string> Choose(int item, string reported)
        {
            int before;
            // If two earlier reports of this name exist, before is 2 and the wait ends once a
            // third (index 2) appears, so a report from an earlier step never satisfies it.
            lock (Insights.Tracked) before = Insights.Tracked.Count(t => t.Key == reported);
            Assert.True(Host.Current.SelectMenuItem(item));
            Host.RunUntil(() => Tracked(reported, before) != null);
            return Tracked(reported, before);
        }

        static void Upload(string guid)
        {
            // Only selects the project by ID; the next upload menu pick acts on it.
            ProjectsProvider.Instance.ProjID = ProjectsProvider.Instance.projects.Single(p => p.GUID == guid).ID;
        }

        /// <summary>The user opens the settings from the main screen; Back leaves them.</summary>
        static void OpenSettings()
        {
            Assert.True(Host.Current.SelectMenuItem(Resource.Id.buttonSettings));
            // Lets the started activity come up so that Host.Current is the settings screen.
            Host.RunPending();
            Assert.IsType<SettingsActivity>(Host.Current);
        }

        [Fact]
        public void Step1_WithTicketAndAddressSetInTheSettingsTheBackgroundCheckPostsNewProjectsAfterARestart()
        {
            SmartMeasure.Tests.AppTestHost.StartWithDemo(sendFeedback: true);
            OpenSettings();
            View<EditText>(Resource.Id.textTicketID).Text = Ticket;
            // Points the app at this class's server.
            View<EditText>(Resource.Id.textServiceURL).Text = server.Url;
            Host.Current.OnBackPressed();
            // Places one export under the ticket before the restart.
            server.Put("Dachschraege", Ticket, "exports", "E1.zip");

            Host.Stop();
            Host.Start<MainActivity>();
            // After the restart the background check runs on its own, and its "Service Stopped"
            // log line marks the end.
            Host.RunUntil(() => log.ToString().Contains("Service Stopped"));

            // Exactly one notification is posted, counting the one export put above.
            var posted = Assert.Single(NotificationManager.Posted).Value;
            Assert.Equal("1 new project(s) available!", posted.ContentText);
            OpenSettings();
            // Both settings survived the restart.
            Assert.Equal(Ticket, View<EditText>(Resource.Id.textTicketID).Text);
            Assert.Equal(server.Url, View<EditText>(Resource.Id.textServiceURL).Text);
            Host.Current.OnBackPressed();
            Host.RunPending();
        }

        [Fact]
        public void Step2_UpdateFromALogiKalExportAddsTheProjectAndDeletesTheExport()
        {
            var report = Choose(Resource.Id.action_update, "Projects updated");
            // The report can arrive before the export is removed, so the step also waits for the
            // file to go.
            Host.RunUntil(() => !File.Exists(server.PathOf(Ticket, "exports", "E1.zip")));

            Assert.Equal("Update succeeded", report["Status"]);
            Assert.Equal("1", report["Downloaded projects"]);
            var roof = Stored(RoofGuid);
            // This imported project has version 10, which Step5 relies on for the xml upload.
            Assert.Equal(10f, roof.Version);
            roof.Positions.Load();
            Assert.All(roof.Positions, pos =>
            {
                Assert.True(File.Exists(Path.Combine(pos.Folder, "PositionPicture", pos.GUID + "_main.png")));
                Assert.True(File.Exists(Path.Combine(pos.Folder, "PositionPicture", pos.GUID + "_white.png")));
            });
        }

        [Fact]
        public void Step3_UpdateFromPendingUpdatesImportsEachAndFinishesThem()
        {
            // Pending packages lie outside the ticket folder.
            server.Put("demoproject", "pending", "1.zip");
            server.Put("Dachschraege", "pending", "2.zip");

            var report = Choose(Resource.Id.action_update, "Projects updated");
            // Both pending files are gone once they are finished.
            Host.RunUntil(() => !Directory.EnumerateFiles(server.PathOf("pending")).Any());

            Assert.Equal("Update succeeded", report["Status"]);
            Assert.Equal("2", report["Downloaded projects"]);
            // The in-memory list still holds two projects after both packages are imported.
            Assert.Equal(2, ProjectsProvider.Instance.projects.Count);
        }

        [Fact]
        public void Step4_AnOlderProjectIsUploadedAsAZip()
        {
            Upload(DemoGuid);
            var report = Choose(Resource.Id.action_upload, "Project uploaded");

            Assert.Equal("Upload succeeded", report["Status"]);
            Assert.Equal(UploadState.Uploaded, Stored(DemoGuid).UploadState);
            // Counts every such report so far, which shows this is the run's first upload.
            Assert.Equal(1, Insights.Tracked.Count(t => t.Key == "Project uploaded"));
            // The older project arrives as one zip named after its GUID, under the ticket and GUID
            // folders.
            using (var zip = new ZipFile(server.PathOf(Ticket, DemoGuid, DemoGuid + ".zip")))
            {
                Assert.NotNull(zip.GetEntry(DemoGuid + ".xml"));
                Assert.NotNull(zip.GetEntry("Pictures/00000000-0000-0000-0000-000000000070.jpg"));
            }
        }

        [Fact]
        public void Step5_AProjectOfVersion10IsUploadedAsXmlAndPicturesSentOnce()
        {
            var roof = ProjectsProvider.Instance.projects.Single(p => p.GUID == RoofGuid);
            roof.Positions.Load();
            // The first instance of the first position gets a location picture plus a picture
            // comment and a text comment, all saved before the upload.
            var instance = roof.Positions[0].Instances[0];
            instance.LocationPictureGUID = "00000000-0000-0000-0000-000000000070";
            var picture = instance.Comments.CreateNewComment(instance, Comments.CommentType.Picture);
            var text = instance.Comments.CreateNewComment(instance, Comments.CommentType.Text);
            picture.FilePath = Path.Combine(picture.Folder, picture.GUID + ".jpg");
            File.Copy(instance.Picture, picture.FilePath);
            text.FilePath = Path.Combine(text.Folder, text.FileName);
            File.WriteAllText(text.FilePath, "{\\rtf1 note}");
            instance.Comments.Save();
            Upload(RoofGuid);

            var report = Choose(Resource.Id.action_upload, "Project uploaded");

            Assert.Equal("Upload succeeded", report["Status"]);
            // Unlike in Step4, the version 10 project arrives as a plain xml file.
            Assert.True(File.Exists(server.PathOf(Ticket, RoofGuid, RoofGuid + ".xml")));
            var place = Assert.Single(Directory.GetDirectories(server.PathOf(Ticket, RoofGuid, "InstallationPlace")));
            Assert.True(File.Exists(Path.Combine(place, instance.LocationPictureGUID + ".jpg")));
            var additional = Directory.GetFiles(server.PathOf(Ticket, RoofGuid, "AdditionalPicture"), "*", SearchOption.AllDirectories).Select(Path.GetFileName);
            // The additional picture folder holds exactly the two comment files, with the text
            // comment stored as .rtf.
            Assert.Equal(new[] { picture.GUID + ".jpg", text.GUID + ".rtf" }.OrderBy(n => n), additional.OrderBy(n => n));

            // The second upload must leave the same single place folder and the picture's write
            // time unchanged, which shows the picture was not sent again.
            var sent = File.GetLastWriteTimeUtc(Path.Combine(place, instance.LocationPictureGUID + ".jpg"));
            Choose(Resource.Id.action_upload, "Project uploaded");

            Assert.Equal(new[] { place }, Directory.GetDirectories(server.PathOf(Ticket, RoofGuid, "InstallationPlace")));
            Assert.Equal(sent, File.GetLastWriteTimeUtc(Path.Combine(place, instance.LocationPictureGUID + ".jpg")));
        }

        [Fact]
        public void Step6_WithoutAConnectionTheUpdateFailsAndNothingIsImported()
        {
            server.Put("demoproject", Ticket, "exports", "E2.zip");
            // Reset in finally so later steps run online even when an assertion here fails.
            Android.Net.ConnectivityManager.Offline = true;
            try
            {
                var report = Choose(Resource.Id.action_update, "Projects updated");

                Assert.Equal("Update failed", report["Status"]);
                Assert.Equal("Keine Internetverbindung vorhanden", report["Error"]);
                // The export stays on the server and storage still holds two projects.
                Assert.True(File.Exists(server.PathOf(Ticket, "exports", "E2.zip")));
                var stored = new Projects();
                stored.LoadMainList();
                Assert.Equal(2, stored.Count);
            }
            finally
            {
                Android.Net.ConnectivityManager.Offline = false;
            }
        }

        [Fact]
        public void Step7_AnUploadTheServerDoesNotTakeLeavesTheProjectOpen()
        {
            // With the service address changed, the upload is expected to fail.
            SettingsProvider.Instance.ServiceURL = "http://127.0.0.1:1/v4/AppWebservice/AppWebservice.asmx";
            var roof = ProjectsProvider.Instance.projects.Single(p => p.GUID == RoofGuid);
            roof.UploadState = UploadState.Open;
            Upload(RoofGuid);

            var report = Choose(Resource.Id.action_upload, "Project uploaded");

            Assert.Equal("Upload failed", report["Status"]);
            Assert.Equal(UploadState.Open, roof.UploadState);
            // A failed upload leaves the project open and not marked complete.
            Assert.False(roof.DoUploadComplete);

            SettingsProvider.Instance.ServiceURL = server.Url;
            var xml = server.PathOf(Ticket, RoofGuid, RoofGuid + ".xml");
            // A directory now sits at the path of the project's xml on the server, and the next
            // upload against the real address is asserted to fail too.
            File.Delete(xml);
            Directory.CreateDirectory(xml);

            Assert.Equal("Upload failed", Choose(Resource.Id.action_upload, "Project uploaded")["Status"]);
            Assert.Equal(UploadState.Open, roof.UploadState);
        }

        [Fact]
        public void Step8_TwoLogiKalExportsAreBothImported()
        {
            SettingsProvider.Instance.ServiceURL = server.Url;
            // E2 from Step6 is still in the exports folder, so this makes two exports, matching
            // the count asserted below.
            server.Put("Dachschraege", Ticket, "exports", "E3.zip");

            var report = Choose(Resource.Id.action_update, "Projects updated");
            // Waits until both exports are removed.
            Host.RunUntil(() => !Directory.EnumerateFiles(server.PathOf(Ticket, "exports")).Any());

            Assert.Equal("Update succeeded", report["Status"]);
            Assert.Equal("2", report["Downloaded projects"]);
        }

        [Fact]
        public void Step9_WithAServerThatDoesNotAnswerTheMainScreenStartsAndWithAMistypedAddressTheCheckStopsAndTheUpdateFails()
        {
            // Bound and listening but never accepting, so connections to it get no answer.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                SettingsProvider.Instance.ServiceURL = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/v4/AppWebservice/AppWebservice.asmx";
                Host.Stop();
                var watch = System.Diagnostics.Stopwatch.StartNew();
                Host.Start<MainActivity>();

                // The main screen must start within 30 seconds despite the silent server.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30));
            }
            finally
            {
                silent.Stop();
            }

            // Sets a mistyped path on the real server.
            SettingsProvider.Instance.ServiceURL = server.Url.Replace("AppWebservice.asmx", "AppWebservic.asmx");
            // Counted before the restart, so the wait below needs a new "Service Stopped" line.
            int stopped = Logged("Service Stopped");
            Host.Stop();
            Host.Start<MainActivity>();
            Host.RunUntil(() => Logged("Service Stopped") > stopped);

            Assert.Equal("Update failed", Choose(Resource.Id.action_update, "Projects updated")["Status"]);
        }
    }
}
