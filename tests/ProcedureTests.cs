/*
 * Checks procedure validation, the rules and roles read for one procedure, and the country list,
 * all through the shared fixture's channel. The expected values follow the test data for
 * PROC-2026-01.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Fenlalio.CommonLibrary.Entities.Common;
using Fenlalio.Receiver.Entities.Core;
using Fenlalio.Receiver.Entities.Documents;
using Xunit;

namespace PortableService.Tests
{
    [Collection("Service")]
    public class ProcedureTests
    {
        private readonly ServiceFixture fixture;

        public ProcedureTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void FullInputIsValid()
        {
            ResultData result = fixture.Service.ValidateProcedure("PROC-2026-01", "PT500100144", "PT", "jsilva");

            Assert.True(result.IsValid);
            Assert.Empty(result.Errors);
        }

        [Fact]
        public void EmptyFieldAndUnknownCountryEachGiveTheirError()
        {
            ResultData emptyUser = fixture.Service.ValidateProcedure("PROC-2026-01", "PT500100144", "PT", "");
            ResultData unknownCountry = fixture.Service.ValidateProcedure("PROC-2026-01", "PT500100144", "XX", "jsilva");

            Assert.False(emptyUser.IsValid);
            // Each bad input must give exactly one error with exactly this wording, so any change
            // to the message text breaks the test.
            Assert.Equal(new[] { "The field Username is empty." }, emptyUser.Errors);
            Assert.False(unknownCountry.IsValid);
            Assert.Equal(new[] { "The country XX is not in the country list." }, unknownCountry.Errors);
        }

        [Fact]
        public void RulesAndRolesComeFromTheProcedureFile()
        {
            XElement rules = XDocument.Parse(fixture.Service.GetProcedureRules("PROC-2026-01")).Root;
            List<DocumentRole> roles = fixture.Service.GetProcedureRoles("PROC-2026-01");

            // Order matters: the role descriptions under Roles are compared as a sequence.
            Assert.Equal(new[] { "Price proposal", "Technical proposal" }, rules.Element("Roles").Elements("ContractDocumentRole").Select(role => (string)role.Element("RoleDescription")));
            Assert.Equal(new long[] { 1, 2 }, roles.Select(role => role.Id));
            // The two roles differ on every flag. The first is mandatory and signed but not
            // encrypted; the second is optional, unsigned and encrypted.
            Assert.True(roles[0].IsMandatory && roles[0].MustSign && !roles[0].MustEncrypt);
            Assert.True(!roles[1].IsMandatory && !roles[1].MustSign && roles[1].MustEncrypt);
            Assert.Equal("Proposta", roles[1].EnvelopeName);
        }

        [Fact]
        public void CountryListHoldsEveryIsoCountry()
        {
            List<Country> countries = fixture.Service.GetCountryList();

            // 249 is the number of ISO 3166 country codes, so adding or dropping any entry in the
            // list breaks this.
            Assert.Equal(249, countries.Count);
            Assert.Equal("Portugal", countries.Single(country => country.Code == "PT").Name);
        }
    }
}
