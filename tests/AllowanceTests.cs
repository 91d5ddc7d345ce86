/*
 * Writes a temporary config file with an AllowanceConfiguration section, loads it through
 * ConfigurationManager.OpenMappedExeConfiguration and checks which entry
 * GetDepartmentConfiguration picks. There are three cases: a counter with its own entry, a counter
 * that falls back to the entry with an empty counterid, and a section with no entries at all.
 */
using System.Configuration;
using System.IO;
using Net2ParkingClient.Configuration;
using Xunit;

namespace Net2ParkingClient.Tests
{
    public class AllowanceTests
    {
        [Fact]
        public void CounterEntryWinsElseDefaultEntryElseAllIsAllowed()
        {
            string file = Path.GetTempFileName();
            // Counter 7 sets only allowenter and the empty-id entry sets only allowexit, so the
            // asserts show that an attribute left out of an entry reads as true.
            File.WriteAllText(file, "<configuration><configSections><section name=\"AllowanceConfiguration\" "
                + "type=\"Net2ParkingClient.Configuration.CounterIDAllowanceConfigurationSection, Net2ParkingClient\" /></configSections>"
                + "<AllowanceConfiguration><Allowance counterid=\"7\" allowenter=\"false\" />"
                + "<Allowance counterid=\"\" allowexit=\"false\" /></AllowanceConfiguration></configuration>");
            ExeConfigurationFileMap map = new ExeConfigurationFileMap { ExeConfigFilename = file };
            CounterIDAllowanceConfigurationSection section = (CounterIDAllowanceConfigurationSection)ConfigurationManager
                .OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).GetSection("AllowanceConfiguration");

            var own = section.GetDepartmentConfiguration(7);
            Assert.False(own.AllowEnter);
            Assert.True(own.AllowExit);
            // Counter 70 has no entry of its own, so it gets the empty-id entry: entering is
            // allowed and exiting is not.
            var other = section.GetDepartmentConfiguration(70);
            Assert.True(other.AllowEnter);
            Assert.False(other.AllowExit);
            var none = new CounterIDAllowanceConfigurationSection().GetDepartmentConfiguration(7);
            Assert.True(none.AllowCounterChange && none.AllowEnter && none.AllowExit);
        }
    }
}
