/*
 * Lists sound cues, each tagged by an AudioGroup attribute with one of the Common, Regrata, Cruize
 * or Stage groups; Unknown has no tag and, at value 0, is the default.
 */
namespace EvbeRo.Utils
    {
    /// <summary>
    /// Each cue names its sound group through AudioGroup. Members take implicit values in order
    /// but for the explicit ChestLootCounter (42) and ChestEpicLoot (29), so inserting one
    /// renumbers the later cues up to the next explicit one.
    /// </summary>
    public enum AudioEvent
    {
        Unknown,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		Music_Menu,

		/// <summary>
		/// The menu music is Common, while each of the other two music cues gets a group of its
		/// own.
		/// </summary>
		[AudioGroup(AudioGroupAttribute.Group.Regrata)]
		Music_Regrata,

		[AudioGroup(AudioGroupAttribute.Group.Cruize)]
		Music_Cruize,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		CommonButtonTap,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		AcceptButtonTap,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		CancelButtonTap,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		WindowShow,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		WindowHide,

		/// <summary>
		/// Groups interleave through the list, as StarGaining and WinStarCounter show among the
		/// Stage cues, so a cue's group comes from its attribute alone and not from its position.
		/// </summary>
		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		ReceptionPayment,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		WomanGlad,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		ManGlad,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		KidGlad,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		ServantWork,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		CoonBuildMetal,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		CoonBuildWood,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		StarGaining,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		WinFanfare,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		WinStarCounter,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		LoseFanfare,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		StarsInMenu,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		StarMenuAppear,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		StarMenuFly,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		StarMenuLanding,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		Chests,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		ChestFull,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		ChestLanding,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		ChestOpened,

		[AudioGroup(AudioGroupAttribute.Group.Common)]
		ChestlootFly,

		/// <summary>
		/// Fixed at 42, one above the highest implicit value, so no two cues share a number;
		/// ChestlootFly just before it is 28.
		/// </summary>
		[AudioGroup(AudioGroupAttribute.Group.Common)]
		ChestLootCounter = 42,

		/// <summary>
		/// Fixed at 29 to resume the count after ChestlootFly, so WomanOffended onward run 30 to 41
		/// as if ChestLootCounter were not between them.
		/// </summary>
		[AudioGroup(AudioGroupAttribute.Group.Common)]
		ChestEpicLoot = 29,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		WomanOffended,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		ManOffended,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		KidOffended,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		WomanAngry,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		ManAngry,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		KidAngry,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		BubbleAppear,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		BubbleDeath,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		BubbleDying,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		ErrorFullHands,

		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		InventoryTrash,

		/// <summary>
		/// ObjectiveComplete is 41; a cue added after it would take 42, the number ChestLootCounter
		/// already holds.
		/// </summary>
		[AudioGroup(AudioGroupAttribute.Group.Stage)]
		ObjectiveComplete,
	}
}
