/*
 * Checks library helpers on their own: the holiday text format parsed into collections and written
 * back unchanged, a connection construct serialised and read back, and enum display text taken
 * from a resource or from the enum's name.
 */
using System.Collections.Generic;
using BelveNex.Constructs.v11;
using BelveNex.Constructs.v11.Constructs.CredentialsConnections;
using BelveNex.Resources.SMC;
using BelveNex.SMC.GUI;
using BelveNex.SMC.GUI.Utilities;
using Xunit;

namespace BelveNex.SMC.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void HolidaysGoFromTextToCollectionsAndBack()
        {
            // Each bracketed line starts a collection, and each line below it holds a name, a date
            // and a flag, with CRLF endings.
            string text = "[Company]\r\nNew Year,2026-01-01,0\r\nChristmas,2026-12-25,0\r\n[Plant]\r\nInventory,2026-07-06,1\r\n";

            Dictionary<string, List<HolidayGUIConstruct>> collections = Utility.GenerateHolidayCollections(text);

            Assert.Equal(new[] { "Company", "Plant" }, collections.Keys);
            Assert.Equal("Christmas", collections["Company"][1].Name);
            // The text written back must match the input exactly, including the order and the
            // final CRLF.
            Assert.Equal(text, Utility.GenerateFlatHolidays(collections));
        }

        [Fact]
        public void CyberArkConnectionReadsBack()
        {
            CyberArkConnectionConstruct connection = new CyberArkConnectionConstruct { EndPoint = "vault.example", Port = "443", SafeName = "Ops", UseCertificate = true };

            CyberArkConnectionConstruct read = CyberArkConnectionConstruct.DeserializeObject(CyberArkConnectionConstruct.SerializeObject(connection));

            Assert.Equal("vault.example", read.EndPoint);
            Assert.Equal("443", read.Port);
            Assert.Equal("Ops", read.SafeName);
            Assert.True(read.UseCertificate);
        }

        [Fact]
        public void EnumTextComesFromItsResourceOrItsName()
        {
            // AgentType.None takes its text from the agent-group resource, while Process has no
            // resource and falls back to its own name.
            Assert.Equal(R.ConstructTypeAgentGroup, LocalizedEnumConverter.GetLocalizedFieldName(AgentType.None));
            Assert.Equal("Process", LocalizedEnumConverter.GetLocalizedFieldName(AgentType.Process));
        }
    }
}
