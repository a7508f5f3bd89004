/*
 * Tests the candidate screens end to end. Profiles are posted to json-server or inserted through
 * DataTools.ProfileTable, the app or an activity is started on the phone, and the rendered text is
 * matched label by label. Rows reads the ProfileAdapter items behind the top activity's list, and
 * Open waits for a named row before tapping its index.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android;
using Android.Content;
using Android.Widget;
using MelsaVex.Model;
using Microsoft.WindowsAzure.Storage;
using Xunit;

namespace MelsaVex.Tests
{
    public class CandidateTests : AppTest
    {
        static List<NgProfile> Rows() => ((ProfileAdapter)Phone.Top.FindViewById<ListView>(Resource.Id.listView).Adapter).items;

        static void Open(string lastName)
        {
            Screen("OfficeActivity");
            // The list may fill in after sync, so the row is awaited before its index is taken;
            // FindIndex would otherwise give -1.
            WaitFor(() => Rows().Any(p => p.LastName == lastName), lastName);
            Phone.Item(Rows().FindIndex(p => p.LastName == lastName));
            Screen("ProfileActivity");
        }

        [Fact]
        public void CandidatesArePulledListedAndOpened()
        {
            // Ids and last names carry Unique so these rows can't collide with other tests'
            // backend data. UpdateDate 3, 4 and 5 let the stored mark be checked.
            Post("NgProfile", new NgProfile { Id = "a" + Unique, FirstName = "Ada", LastName = Unique, Office = "President", OfficeName = "", State = "Nigeria", Party = "P" + Unique, UpdateDate = 3 });
            Post("NgProfile", new NgProfile { Id = "b" + Unique, FirstName = "Bayo", LastName = "B" + Unique, Office = "President", OfficeName = "VP", State = "Nigeria", UpdateDate = 4 });
            Post("NgProfile", new NgProfile { Id = "k" + Unique, FirstName = "Kabir", LastName = "K" + Unique, Office = "Senate", OfficeName = "Kano North", State = "Kano", UpdateDate = 5 });
            Start();
            Tap("llSore");
            See("lblName: Ada " + Unique + " | lblOffice: Presidential Candidate | lblState: Nigeria | lblParty: P" + Unique);
            // OfficeName "VP" under President turns the list title into "Vice Presidential
            // Candidate", while the empty one gives "Presidential Candidate".
            See("lblName: Bayo B" + Unique + " | lblOffice: Vice Presidential Candidate");
            // One office-set row for President in Nigeria is expected. Its UpdateDate must be at
            // least 4, the newer of the two presidential rows.
            var mark = DataTools.OfficeSetTable.ToListAsync().Result.Single();
            Assert.Equal(("President", "Nigeria"), (mark.Type, mark.State));
            Assert.True(mark.UpdateDate >= 4);
            Open("B" + Unique);
            Assert.Equal("b" + Unique, Tools.nowProfileID);
            See("lblName: Bayo B" + Unique);

            Back();
            Back();
            Tap("llContact");
            // The state is picked by its index in the app's states array.
            Phone.Item(Phone.Top.Resources.GetStringArray(Resource.Array.states).ToList().IndexOf("Kano"));
            Phone.Idle();
            Tap("txtBranch");
            See("lbl_Header: Kano Candidates");
            // A Senate row shows its OfficeName before "Senatorial Candidate", and the state is
            // followed by "State".
            See("lblName: Kabir K" + Unique + " | lblOffice: Kano North Senatorial Candidate | lblState: Kano State");
        }

        [Fact]
        public void OfficeTitlesDifferBetweenTheListAndTheProfile()
        {
            Start();
            string state = "S" + Unique;
            // Each case holds Office, OfficeName, the expected list title and the expected profile
            // title. Governor titles gain "<state> State" only on the profile, while StateHouse
            // and LGA titles match on both screens.
            var cases = new[]
            {
                ("Governor", "Deputy", "Deputy Gubernatorial Candidate", state + " State Deputy Gubernatorial Candidate"),
                ("Governor", "", "Gubernatorial Candidate", state + " State Gubernatorial Candidate"),
                ("StateHouse", "Ward 1", state + " State House of Assembly Candidate (Ward 1)", state + " State House of Assembly Candidate (Ward 1)"),
                ("LGA", "Ikeja", "Ikeja LGA Chairmanship Candidate", "Ikeja LGA Chairmanship Candidate"),
            };
            foreach (var c in cases)
                DataTools.ProfileTable.InsertAsync(new NgProfile { FirstName = c.Item1 + c.Item2, LastName = Unique, Office = c.Item1, OfficeName = c.Item2, State = state }).Wait();
            // With the phone offline every backend request fails, so the list has to show the four
            // rows inserted above.
            Phone.Online = false;
            Tools.allState = state;
            Phone.Run(() => Phone.Top.StartActivity(new Intent(Phone.Top, typeof(OfficeActivity))));
            for (int i = 0; i < cases.Length; i++)
            {
                // The "[i]" prefix in the screen text ties each case to its list position.
                See("[" + i + "] lblName: " + cases[i].Item1 + cases[i].Item2 + " " + Unique + " | lblOffice: " + cases[i].Item3 + " | lblState: " + state + " State");
                Phone.Item(i);
                See("lblOffice: " + cases[i].Item4);
                Assert.DoesNotContain("lblLoading", Phone.Screen());
                Back();
            }

            // This Id has no row, so the profile must end with one toast, no crash and no loading
            // label left.
            Tools.nowProfileID = "gone" + Unique;
            Phone.Run(() => Phone.Top.StartActivity(new Intent(Phone.Top, typeof(ProfileActivity))));
            Phone.Idle();
            Assert.Null(Phone.Crash);
            Assert.Equal(new[] { "Could not load profile, check your connection" }, Phone.Toasts);
            Assert.DoesNotContain("lblLoading", Phone.Screen());
        }

        [Fact]
        public void ProfilePhotoComesFromBlobStorageThenFromTheCache()
        {
            // The photo is just unique bytes, uploaded to the "tib" container of the local storage
            // emulator under the name the profile's ImageUrl gives.
            byte[] photo = Encoding.UTF8.GetBytes("photo " + Unique);
            var container = CloudStorageAccount.DevelopmentStorageAccount.CreateCloudBlobClient().GetContainerReference("tib");
            container.CreateIfNotExistsAsync().Wait();
            var blob = container.GetBlockBlobReference(Unique + ".jpg");
            blob.UploadFromByteArrayAsync(photo, 0, photo.Length).Wait();
            Post("NgProfile", new NgProfile { Id = "p" + Unique, FirstName = "Ada", LastName = Unique, Office = "President", State = "Nigeria", Image = "1", ImageUrl = Unique + ".jpg", About = "Life of " + Unique, Manifesto = "Plan of " + Unique, UpdateDate = 1 });
            Start();
            Tap("llSore");
            Open(Unique);
            var image = Phone.Top.FindViewById<ImageView>(Resource.Id.imageViewProfile);
            WaitFor(() => image.ShownBitmap != null, "photo");
            Assert.Equal(photo, image.ShownBitmap.Bytes);
            // The download is also written under Pictures/TakeItBack in the device folder, named
            // as the blob.
            Assert.Equal(photo, File.ReadAllBytes(Path.Combine(Phone.Folder, "Pictures", "TakeItBack", Unique + ".jpg")));
            See("lblFund: Fund Ada " + Unique);
            Assert.DoesNotContain("lblLoading", Phone.Screen());

            Tap("lblFund");
            // Fund opens exactly one external link.
            Assert.Equal(new[] { "https://campaign.example/fund-your-candidate/" }, Phone.Opened);
            Tap("lblAbout");
            See("lblText: Life of " + Unique);
            Back();
            Tap("lblManifesto");
            See("lblText: Plan of " + Unique);
            Back();

            // With the blob deleted, the photo shown on reopening can only come from the file
            // cached above.
            blob.DeleteAsync().Wait();
            Back();
            Open(Unique);
            image = Phone.Top.FindViewById<ImageView>(Resource.Id.imageViewProfile);
            WaitFor(() => image.ShownBitmap != null, "cached photo");
            Assert.Equal(photo, image.ShownBitmap.Bytes);
        }
    }
}
