using System.Collections.Generic;
using System.Reflection;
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

	/// <summary>
	/// A menu badge shows how many things wait, up to its maximum (999), widens with the digits and
	/// hides when nothing waits.
	/// </summary>
	[Fact]
	public void ABadgeShowsTheCountUpToItsMaximumAndHidesAtZero()
	{
		var badge = new GameObject("Badge");
		badge.SetActive(false);
		var label = new GameObject("Label");
		tk2dTextMesh text = label.AddComponent<tk2dTextMesh>();
		label.AddComponent<MeshRenderer>();
		var bg = new GameObject("Bg");
		tk2dSlicedSprite sprite = bg.AddComponent<tk2dSlicedSprite>();
		bg.AddComponent<MeshRenderer>();
		var ctrl = badge.AddComponent<NotificationController>();
		SetSerialized(ctrl, "labelObj", label);
		SetSerialized(ctrl, "bgObj", bg);
		badge.SetActive(true);
		EngineLoop.Step();
		Assert.False(ctrl.Enable);

		ctrl.Setup(42);
		Assert.True(ctrl.Enable);
		Assert.Equal("42", text.text);
		Assert.Equal(39f, sprite.dimensions.x);

		ctrl.Setup(5000);
		Assert.Equal("999", text.text);
		Assert.Equal(51f, sprite.dimensions.x);

		ctrl.Setup(0);
		Assert.False(ctrl.Enable);
	}

	/// <summary>What the scene sets in a [SerializeField] field.</summary>
	private static void SetSerialized(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
