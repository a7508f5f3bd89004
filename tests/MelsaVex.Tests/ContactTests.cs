/*
 * Checks the contacts screen. Two NgContacts rows are posted, the app syncs them into
 * DataTools.ContactTable, and picking a state shows that state's chapter, with dashes for fields
 * the row leaves empty.
 */
using System;
using System.Linq;
using Android;
using MelsaVex.Model;
using Xunit;

namespace MelsaVex.Tests
{
    public class ContactTests : AppTest
    {
        [Fact]
        public void ContactsShowTheChosenStatesChapter()
        {
            Post("NgContacts", new NgContacts { Id = "k" + Unique, State = "Kano", ContactName = "Musa", Phone1 = "0801", ContactName2 = "Aisha", Phone2 = "0802", ContactName3 = "Bello", ContactAddress = "1 Zoo Road" });
            Post("NgContacts", new NgContacts { Id = "e" + Unique, State = "Ekiti", Phone3 = "0809" });
            Start();
            // ContactTable is null until the app sets it, so ?. keeps the poll from throwing
            // early; null never equals 2.
            WaitFor(() => DataTools.ContactTable?.ToListAsync().Result.Count(c => c.Id.EndsWith(Unique)) == 2, "contact sync");
            var states = Phone.Top.Resources.GetStringArray(Resource.Array.states).ToList();
            Tap("llContact");

            Phone.Item(states.IndexOf("Kano"));
            See("lbl_Header: Kano State Chapter");
            See("lblContact1: Musa\nlblPhone1: 0801\nlblContact2: Aisha\nlblPhone2: 0802\nlblContact3: Bello\nlblPhone3: -\nlblAddress: 1 Zoo Road");
            Back();

            Phone.Item(states.IndexOf("Ekiti"));
            See("lblContact1: -\nlblPhone1: -\nlblContact2: -\nlblPhone2: -\nlblContact3: -\nlblPhone3: 0809\ntxtBranch");
            Back();

            Phone.Item(states.IndexOf("Zamfara"));
            // Zamfara has no row, so its labels stay empty instead of showing dashes.
            See("lbl_Header: Zamfara State Chapter\nlblContact1: \nlblPhone1: \nlblContact2: \nlblPhone2: \ntxtBranch");
        }
    }
}
