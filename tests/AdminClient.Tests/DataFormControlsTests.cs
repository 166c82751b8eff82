using System.Linq;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Xunit;

namespace AdminClient.Tests
{
    /// <summary>The admin library's controls that show a data form's fields, in a shown window.</summary>
    public class DataFormControlsTests
    {
        [Fact]
        public void ListMultiFieldWithNoMatchingValueShowsItsEmptyEntrySelected()
        {
            var options = new ListOptions();
            options.Add("beta");
            options.Add("alpha");
            using (var form = new Form())
            {
                var box = new ListMultiFieldListBox { DataSource = new ListMultiField("Choice", "choice", false, options) };
                form.Controls.Add(box);
                form.Show();
                box.DataBind();

                Assert.Equal(new[] { "", "alpha", "beta" }, box.Items.Cast<object>().Select(o => o.ToString()).ToArray());
                Assert.Equal("", box.SelectedItem);

                box.DataSource.Values.Add("beta");
                box.DataBind();
                Assert.Equal("beta", box.SelectedItem);
            }
        }
    }
}
