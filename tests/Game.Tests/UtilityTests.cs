using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's utilities as its models and screens use them: the server's dates and the periods read from them; the
/// user code a player types, as the guild search turns it back into a user id (against the game server stand-in).
/// </summary>
public class UtilityTests : ServerTestBase
{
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

	#region The guild search by a user code

	/// <summary>
	/// The guild search by member ID: the code the profile shows for a member of a guild (Brook, 2102, of Dawn
	/// Riders, 501, in the server's world), typed into the view's input dialog, finds that guild and offers to join.
	/// </summary>
	[Fact]
	public void AGuildSearchByTheCodeShownForAMemberFindsTheMembersGuild()
	{
		DialogManager dialogs = GuildScene();
		SocialTests.Login();

		TypeAndSearch(SearchById(dialogs), GameUtility.UserIdEncode(2102).ToString());
		TitleShopTests.RunUntil(() => dialogs.Anchor.GetComponentInChildren<GuildListItemController>() != null);

		Assert.Equal(501, dialogs.Anchor.GetComponentInChildren<GuildListItemController>().Model.gid);
	}

	/// <summary>
	/// A code that is no number: the input dialog keeps Search off, and the view's callback, given it all the same,
	/// refuses it with the invalid-ID message and sends no search.
	/// </summary>
	[Fact]
	public void AGuildSearchByACodeThatIsNoNumberIsRefusedAndSendsNothing()
	{
		DialogManager dialogs = GuildScene();
		SocialTests.Login();
		GuildNameDialogController input = SearchById(dialogs);

		TypeAndSearch(input, "12ab");
		// The dialog's Search stays off for it; pressed all the same, the view's own check refuses it.
		Assert.True(input.yesButtonObj.GetComponent<tk2dUIButton>().Disable);
		TitleShopTests.RunUntil(() => UiTests.ShownDialog(dialogs) != null);

		Assert.Equal(StringUtility.ERROR_INVALID_USER_ID, UiTests.ExplainOf(UiTests.ShownDialog(dialogs)));
		Assert.Equal(0, WWWManager.Instance.Count);
	}

	/// <summary>
	/// The managers with the server's address, and what a guild search shows as Resources and the menu factory
	/// would give it: the simple dialog, the input dialog, the join dialog and the guild row it holds.
	/// </summary>
	private DialogManager GuildScene()
	{
		DialogManager dialogs = UiTests.AddDialogManager(new GameObject("ManagerCollection", typeof(AudioSource)));
		WWWManager.Instance.serverURL = server.BaseUrl;
		var shelf = new GameObject("Prefabs");
		shelf.SetActive(false);

		GuildNameDialogController input = Part<GuildNameDialogController>(shelf, "GuildNameDialog");
		input.titleLabelObj = Part<UIShadowTextController>(input.gameObject, "Title").gameObject;
		input.explainLabelObj = input.yesLabelObj = input.noLabelObj = Part<tk2dTextMesh>(input.gameObject, "Text").gameObject;
		input.yesButtonObj = Part<tk2dUIButton>(input.gameObject, "Yes").gameObject;
		input.inputLabelObj = Part<UITextLabel>(input.gameObject, "Input").gameObject;

		GuildJoinDialogController join = Part<GuildJoinDialogController>(shelf, "GuildJoinWithBuffDialog");
		tk2dTextMesh text = Part<tk2dTextMesh>(join.gameObject, "Text");
		foreach (string label in new[] { "titleLabel", "explainLabel", "yesButtonLabel" })
		{
			UiTests.SetSerialized(join, label, text);
		}
		UiTests.SetSerialized(join, "guildItemAnchor", UiTests.Child(join.gameObject, "Item"));
		Labels(join);

		// The row's labels share one text; its model is what the test reads.
		GuildListItemController row = Part<GuildListItemController>(shelf, "GuildListItem");
		row.unitObj = Part<UnitCellController>(row.gameObject, "Unit").gameObject;
		row.nameLabelObj = row.levelLabelObj = row.guildMasterLabelObj = row.guildMemberLabelObj = row.createdAtLabelObj = row.policyLabelObj =
			Part<UIShadowTextController>(row.gameObject, "Label").gameObject;
		row.stanceSpriteObj = row.autoJoinSpriteObj = UiTests.Child(row.gameObject, "Icon");
		Labels(row);
		UiTests.SetSerialized(new GameObject("MenuFactory").AddComponent<MenuFactory>(), "GuildListItemPrefab", row.gameObject);

		UiTests.SetCachedPrefab(dialogs, "Simple", UiTests.MakeSimpleDialogPrefab());
		UiTests.SetCachedPrefab(dialogs, "GuildCreate", input.gameObject);
		UiTests.SetCachedPrefab(dialogs, "GuildJoinWithBuff", join.gameObject);
		return dialogs;
	}

	private static T Part<T>(GameObject parent, string name) where T : Component
	{
		return UiTests.Child(parent, name).AddComponent<T>();
	}

	/// <summary>The [Serializable] label holder of a controller, as Unity fills it: one of each nested holder, the texts left empty.</summary>
	private static void Labels(MonoBehaviour controller)
	{
		Func<Type, object> fill = null;
		fill = type =>
		{
			object holder = Activator.CreateInstance(type, true);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (field.FieldType.IsNested)
				{
					field.SetValue(holder, fill(field.FieldType));
				}
			}
			return holder;
		};
		FieldInfo labels = controller.GetType().GetField("textLabel", BindingFlags.Instance | BindingFlags.NonPublic);
		labels.SetValue(controller, fill(labels.FieldType));
	}

	/// <summary>The view's search by member ID (its button 1), on a view that sleeps; the input dialog it opens.</summary>
	private static GuildNameDialogController SearchById(DialogManager dialogs)
	{
		var view = new GameObject("GuildSearchView");
		view.SetActive(false);
		typeof(GuildSearchViewController).GetMethod("ShowInputIdDialog", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(view.AddComponent<GuildSearchViewController>(), null);
		EngineLoop.Run(10);
		return dialogs.Anchor.GetComponentInChildren<GuildNameDialogController>();
	}

	/// <summary>The player types the text and presses Search: once the dialog has closed, it hands the text to the view's callback.</summary>
	private static void TypeAndSearch(GuildNameDialogController input, string text)
	{
		input.inputLabelObj.GetComponent<UITextLabel>().onSubmit(text);
		input.ReceivedMessage(1);
	}

	#endregion
}
