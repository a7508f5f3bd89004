/*
 * Exercises the reporter flow reached from the home screen: registering or editing an agent, and
 * submitting a vote count for the agent's polling unit. Server rows are read back through Rows.
 * The AgentID and AgentName preferences tie the device to one agent row.
 */
using System.Linq;
using Android;
using MelsaVex.Model;
using Xunit;

namespace MelsaVex.Tests
{
    public class ReporterTests : AppTest
    {
        [Fact]
        public void RegistrationChecksItsFieldsAndNetworkThenSavesAndEdits()
        {
            string name = "Reporter " + Unique;
            Start();
            Tap("llreporter");
            See("lbl_Header: Reporter Registration");
            // An empty form is refused with a toast before any network check.
            Tap("btnSave");
            Assert.Equal(new[] { "Please enter your name and phone number" }, Phone.Toasts);
            Phone.Type("txtName", name);
            Phone.Type("txtPhone", "0701");
            Phone.Type("spState", "Kano");
            Phone.Type("txtUnit", "PU-" + Unique);
            // Saving offline stops at a dialog and writes no agent row.
            Phone.Online = false;
            Tap("btnSave");
            Assert.Equal("Internet Required", Phone.Dialog?.Title);
            Back();
            Phone.Online = true;
            Assert.DoesNotContain(Rows("NgAgent"), r => (string)r["Name"] == name);

            Tap("btnSave");
            Screen("MainActivity");
            var row = Rows("NgAgent").Single(r => (string)r["Name"] == name);
            // The saved row's Id becomes AgentID, which ties later edits and results to that row.
            Assert.Equal(((string)row["Id"], name, "Kano"), (Pref("AgentID"), Pref("AgentName"), (string)row["State"]));

            Tap("llreporter");
            // A registered device gets this dialog instead: negative opens editing, positive opens
            // result capture, and neutral just closes it.
            Assert.Equal("Registered Reporter", Phone.Dialog?.Title);
            Press("negative");
            See("lbl_Header: Edit Profile");
            See("spState: Kano\ntxtUnit: PU-" + Unique);
            Phone.Type("txtPhone", "0702");
            Tap("btnSave");
            Screen("MainActivity");
            // The edit updates the existing row, since exactly one row with this name remains.
            Assert.Equal("0702", (string)Rows("NgAgent").Single(r => (string)r["Name"] == name)["Phone"]);

            Tap("llreporter");
            Press("neutral");
            Assert.Null(Phone.Dialog);
            Screen("MainActivity");
        }

        [Fact]
        public void CaptureChecksVotesAndNetworkThenSendsTheResult()
        {
            Settings(new Helper.Settings { Id = "s", Caption = "Governorship " + Unique });
            Post("NgAgent", new NgAgent { Id = "a" + Unique, Name = "Agent", Phone = "1", PollingUnit = "PU-" + Unique });
            Start();
            // This agent exists only on the server, and the capture screen is expected to show its
            // polling unit for the stored AgentID.
            SetPref("AgentID", "a" + Unique);
            SetPref("AgentName", "Agent");
            WaitFor(() => Tools.electionType == "Governorship " + Unique, "settings");
            Tap("llreporter");
            Press("positive");
            See("lblElection: Governorship " + Unique);
            See("txtUnit: PU-" + Unique);
            // Submitting without votes is refused before the network check, as with registration.
            Tap("btnSubmit");
            Assert.Equal(new[] { "Please enter the votes" }, Phone.Toasts);
            Phone.Type("txtVotes", "42");
            Phone.Online = false;
            Tap("btnSubmit");
            Assert.Equal("Internet Required", Phone.Dialog?.Title);
            Back();
            Phone.Online = true;
            Assert.DoesNotContain(Rows("NgResult"), r => (string)r["AgentID"] == "a" + Unique);

            Tap("btnSubmit");
            Screen("MainActivity");
            var result = Rows("NgResult").Single(r => (string)r["AgentID"] == "a" + Unique);
            // Votes are stored as an integer, and the election caption and polling unit are copied
            // onto the result.
            Assert.Equal(("Governorship " + Unique, "PU-" + Unique, 42), ((string)result["ElectionType"], (string)result["PollingUnit"], (int)result["Votes"]));
        }
    }
}
