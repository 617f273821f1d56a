using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's utilities as its models use them: the server's dates and the periods read from them.
/// </summary>
public class UtilityTests : IDisposable
{
	public UtilityTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void AServerDateIsReadByTheModelAndBoundsItsPeriod()
	{
		var bundle = JSONSerializer.Deserialize<AssetBundleWithPeriodMasterModel>(
			"{\"aid\":3,\"ver\":2,\"beginAt\":\"20160712160000\",\"endAt\":\"20160719155959\"}");

		Assert.Equal(new DateTime(2016, 7, 12, 16, 0, 0), bundle.BeginAt);
		Assert.Equal(new DateTime(2016, 7, 19, 15, 59, 59), bundle.EndAt);
		Assert.False(bundle.IsInPeriod(new DateTime(2016, 7, 12, 15, 59, 59)));
		Assert.True(bundle.IsInPeriod(bundle.BeginAt));
		Assert.False(bundle.IsInPeriod(bundle.EndAt));
	}

	[Fact]
	public void AnEmptyBoundLeavesThePeriodOpenOnThatSide()
	{
		var bundle = JSONSerializer.Deserialize<AssetBundleWithPeriodMasterModel>(
			"{\"aid\":3,\"ver\":2,\"beginAt\":\"2016-07-12 16:00:00\",\"endAt\":\"\"}");

		Assert.Equal(new DateTime(2016, 7, 12, 16, 0, 0), bundle.BeginAt);
		Assert.True(bundle.IsInPeriod(new DateTime(2030, 1, 1)));
	}
}
