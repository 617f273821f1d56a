using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules of the game that rest on the common helpers (UnityUtility, Mathfx), through the classes
/// that use them.
/// </summary>
public class CommonRulesTests
{
	public CommonRulesTests()
	{
		EngineLoop.Reset();
	}

	/// <summary>
	/// An evolution pack goes to evolveUnit as one JSON array, a step an object; materials that a
	/// step does not use are left out of it.
	/// </summary>
	[Fact]
	public void AnEvolutionPackIsSentAsOneArrayOfItsSteps()
	{
		var first = new EvolutionRequestParam(101, 3000002, new int[0]);
		first.materialUids.Add(7);
		first.materialUids.Add(8);
		var second = new EvolutionRequestParam(101, 3000003, new int[0]);
		second.materialJewels.Add(5);
		var pack = new EvolutionRequestParams(new List<EvolutionRequestParam> { first, second });

		JArray steps = JArray.Parse(pack.ToString());

		Assert.Equal(2, steps.Count);
		Assert.Equal(new[] { 7, 8 }, steps[0]["muids"].ToObject<int[]>());
		Assert.Null(steps[0]["jewels"]);
		Assert.Equal(new[] { 5 }, steps[1]["jewels"].ToObject<int[]>());
		Assert.Equal(3000003, (int)steps[1]["evo"]);
		Assert.Equal(string.Empty, new EvolutionRequestParams(new List<EvolutionRequestParam>()).ToString());
	}
}
