/*
 * Unit tests for Utils and MainPageViewModel that pin what ExtractNumber keeps, RandomKey's length
 * and alphabet, and when setting Source raises PropertyChanged.
 */
using System.Linq;
using Microsoft.Maui.Controls;
using WeldaRo.Base.Helpers;
using WeldaRo.Base.ViewModels;
using Xunit;

namespace WeldaRo.Base.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void ExtractNumberKeepsTheDigitsAndRandomKeyDrawsFromLettersAndDigits()
        {
            Assert.Equal("6512345678", Utils.ExtractNumber("+65 1234-5678"));
            Assert.Equal(string.Empty, Utils.ExtractNumber("no digits"));
            // A whitespace-only input is expected back unchanged, not emptied as the letters-only
            // input above is.
            Assert.Equal(" ", Utils.ExtractNumber(" "));
            Assert.Null(Utils.ExtractNumber(null));

            Assert.Equal(12, Utils.RandomKey().Length);
            var key = Utils.RandomKey(200);
            Assert.Equal(200, key.Length);
            Assert.All(key, c => Assert.Contains(c, "abcdefghijklmnopqrstuvwxyz0123456789"));
            Assert.True(key.Distinct().Count() > 1);
        }

        [Fact]
        public void ViewModelSourceNotifiesOnlyARealChange()
        {
            var viewModel = new MainPageViewModel();
            var changes = 0;
            viewModel.PropertyChanged += (sender, e) => changes++;
            var source = new UrlWebViewSource();

            viewModel.Source = source;
            // The second assignment is the same instance and must not notify, so three assignments
            // count 2.
            viewModel.Source = source;
            viewModel.Source = new UrlWebViewSource();

            Assert.Equal(2, changes);
        }
    }
}
