using Xunit;

public class BuildTests
{
    [Fact]
    public void ArraysCompareByTheirElements()
    {
        Assert.True(ArrayUtility.ArrayClassEquals(new[] { 1, 2, 3 }, new[] { 1, 2, 3 }));
        Assert.False(ArrayUtility.ArrayClassEquals(new[] { 1, 2, 3 }, new[] { 1, 2, 4 }));
        Assert.False(ArrayUtility.ArrayClassEquals(new[] { 1, 2 }, null));
    }
}
