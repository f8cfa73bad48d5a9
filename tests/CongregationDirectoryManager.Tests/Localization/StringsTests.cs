/*
 * Checks the Strings localization class. A format member must place the caller's numbers and words
 * into Polish text. Every public static property must return text that is not blank and is not
 * just the property's own name.
 */
using System.Reflection;
using CongregationDirectoryManager.Core.Localization;
using Xunit;

namespace CongregationDirectoryManager.Tests.Localization;

public class StringsTests
{
    [Fact]
    public void FormatMemberFillsTheCallersValuesIntoPolishText()
    {
        var text = Strings.YearAlreadyExistsStatus(2025, 42, Strings.PublisherWordPlural);

        Assert.Contains("2025", text);
        Assert.Contains("42 głosicieli", text);
        Assert.Contains("służbowy", text);
    }

    [Fact]
    public void EveryPropertyReadsItsResourceText()
    {
        foreach (var property in typeof(Strings).GetProperties(BindingFlags.Public | BindingFlags.Static))
        {
            var text = (string?)property.GetValue(null);
            // A value equal to the property name fails the check just as blank text does; the
            // property name is the failure message.
            Assert.False(string.IsNullOrWhiteSpace(text) || text == property.Name, property.Name);
        }
    }
}
