/*
 * Seeds Unity's random generator so Shuffle gives the same result on every run, then checks that
 * 0..19 changes order but keeps the same items.
 */
using System.Collections.Generic;
using System.Linq;
using Extensions;
using Xunit;

public class ListExtensionsTests
{
    [Fact]
    public void ShuffleReordersAndKeepsTheSameItems()
    {
        UnityEngine.Random.InitState(1);
        List<int> items = Enumerable.Range(0, 20).ToList();

        items.Shuffle();

        Assert.NotEqual(Enumerable.Range(0, 20), items);
        Assert.Equal(Enumerable.Range(0, 20), items.OrderBy(i => i));
    }
}
