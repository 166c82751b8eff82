using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Xunit;

namespace DrareTro.Tests
{
    public class DataFormTests
    {
        [Fact]
        public void FormWrittenAndReadBackKeepsTypedFields()
        {
            var form = new DataForm("Settings", "Fill in");
            form.Fields.Add(new BooleanField("Enable", "EnableManagedRosters", true, true, "Enable rosters"));
            form.Fields.Add(new Int32SingleField("Maximum", "maxPacketsReturned", false, 100, "Maximum"));
            form.Fields.Add(new TextSingleField("Name", "name", false, "alice"));

            var read = new DataForm();
            read.LoadXML(form.GetXML());

            var enable = Assert.IsType<BooleanField>(read.Fields["EnableManagedRosters"]);
            Assert.True(enable.BoolValue);
            var max = Assert.IsType<Int32SingleField>(read.Fields["maxPacketsReturned"]);
            Assert.Equal(100, (int)max.Value);
            Assert.Equal("alice", ((TextSingleField)read.Fields["name"]).StringValue);
        }

        [Fact]
        public void BooleanValueAcceptsTheDataFormsLexicalForms()
        {
            Assert.True(BooleanField.GetBoolVal("1"));
            Assert.True(BooleanField.GetBoolVal("true"));
            Assert.False(BooleanField.GetBoolVal("0"));
            Assert.False(BooleanField.GetBoolVal(string.Empty));
        }
    }
}
