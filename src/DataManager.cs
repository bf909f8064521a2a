using UnityEngine;
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;

/// <summary>
/// The generic argument is the class itself, so Manager presumably gives one shared instance for
/// each type; every value lives in GenuineManager, and this class holds only paths, flags, events
/// and the Holder of default collections.
/// </summary>
public class DataManager : Manager<DataManager> {
	/// <summary>
	/// Written after the magic bytes in both files; Load rejects any version above this value.
	/// </summary>
	protected const UInt16 SAVING_FORMAT_VERSION = 1;
	/// <summary>
	/// Written as a 16-bit value after the version, so the header is 4 + 2 + 2 = 8 bytes, and
	/// CheckSavingFile reads back exactly that many.
	/// </summary>
	protected const UInt16 SAVING_FORMAT_PADDING = 0;

	/// <summary>
	/// Carries the default collections that OnHolderInitialization handlers fill; the collection
	/// getters pass them to GenuineManager, and MigratePersistentableProperties looks up these
	/// fields by the matching property name with its first letter lowercased.
	/// </summary>
	public class Holder {
		public List<ulong> advertisementWatchedTimestamps;

		public List<ulong> giftReceivedTimestamps;

		public List<ulong> questFinishedTimestamps;

		public Dictionary<ulong, ulong> teamCharacters;

		public Dictionary<ulong, ulong> collectedCharacters;

		public Dictionary<ulong, ulong> gameServiceAchievements;

		public Holder() {

		}

		/// <summary>
		/// Appends the same value repeat times; a repeat of zero or less adds nothing.
		/// </summary>
		public void FillDefaultElements<Value>(IList<Value> list, Value value, int repeat) {
			for (int i = 0; i < repeat; i++) {
				list.Add(value);
			}
		}

		/// <summary>
		/// Adds one entry per key, all with the same value; Dictionary.Add throws on a key that is
		/// already present, so keys must be distinct and new.
		/// </summary>
		public void FillDefaultElements<Key, Value>(IDictionary<Key, Value> dictionary, Value value, IList<Key> keys) {
			foreach (Key key in keys) {
				dictionary.Add(key, value);
			}
		}

	}
	public delegate void HolderChangeHandler(Holder holder);

	/// <summary>
	/// The flag is true when called from Restart and false from Load.
	/// </summary>
	public delegate void HolderInitializationHandler(Holder holder, bool restart);

	/// <summary>
	/// Called on the live holder before any values are read or reset, so handlers can add their
	/// default collection entries first.
	/// </summary>
	public event HolderInitializationHandler OnHolderInitialization;

	/// <summary>
	/// Raised last in both Load and Restart, just before initialized is set.
	/// </summary>
	public event HolderChangeHandler OnGameLoaded;

	public delegate void LighteningChangeHandler(ulong Lightenings);

	/// <summary>
	/// Receives the combined free and paid total, and only once initialized is true.
	/// </summary>
	public event LighteningChangeHandler OnLighteningChange;

	public delegate void ScoreChangeHandler(ulong score);

	/// <summary>
	/// Raised on every CurrentScore write, including the reset to zero at the start of Load and
	/// Restart.
	/// </summary>
	public event ScoreChangeHandler OnScoreChange;

	/// <summary>
	/// Each member's ordinal is a bit index into Tutorial; HideButtonsBeforeFirstGame is bit 0 and
	/// GameCenter is bit 7.
	/// </summary>
	protected enum TutorialStateFields {
		HideButtonsBeforeFirstGame,
		Battle,
		Character,
		Gacha,
		Gift,
		Facebook,
		Quest,
		GameCenter,
		/// <summary>
		/// Equals 8, the number of flags, which all fit in the 8 bits that the Tutorial setter
		/// keeps.
		/// </summary>
		Total
	}

	/// <summary>
	/// Written first in both files; CheckSavingFile compares what it reads with these four bytes.
	/// </summary>
	protected readonly byte[] SAVING_FORMAT_MAGIC = new byte[] {
		0x41, // 'A'
		0x50, // 'P'
		0x47, // 'G'
		0x46 // 'F'
	};

	protected Holder holder;

	/// <summary>
	/// Set only after Load has read both files without an exception.
	/// </summary>
	protected bool restored;

	/// <summary>
	/// Set at the end of Load and Restart; until then the lightening setters don't raise
	/// OnLighteningChange.
	/// </summary>
	protected bool initialized;

	/// <summary>
	/// Upper and lower files hold the same record sequence, but each has its own data and checksum
	/// for each item.
	/// </summary>
	protected string upperSavePath;

	protected string lowerSavePath;

	public DataManager() {

	}

	/// <summary>
	/// If either current save file is missing, moves the two files from the older location into
	/// place, but only when both older files exist; the result is true only when both current files
	/// exist.
	/// </summary>
	public bool Exists() {
		if (!File.Exists(upperSavePath) || !File.Exists(lowerSavePath)) {
			string globalPath = string.Format("{0}/{1}", Application.persistentDataPath, "game.sav");
			string domesticPath = string.Format("{0}/{1}", Application.persistentDataPath, "game.vas");
			if (File.Exists(globalPath) && File.Exists(domesticPath)) {
				File.Move(globalPath, upperSavePath);
				File.Move(domesticPath, lowerSavePath);
			}
		}
		return File.Exists(upperSavePath) && File.Exists(lowerSavePath);
	}

	public bool Restored() {
		return restored;
	}

	/// <summary>
	/// Hands the live holder to the caller, so changes made to its collections affect the defaults
	/// used by the getters and by migration.
	/// </summary>
	public void Update(HolderChangeHandler handler) {
		handler(holder);
	}

	/// <summary>
	/// The header is written in the same order that CheckSavingFile reads it: magic, version,
	/// padding.
	/// </summary>
	public void Save() {
		// NOTE: FileMode.Create means create-or-truncate.
		using (BinaryWriter upperWriter = new BinaryWriter(File.Open(upperSavePath, FileMode.Create))) {
			using (BinaryWriter lowerWriter = new BinaryWriter(File.Open(lowerSavePath, FileMode.Create))) {
				upperWriter.Write(SAVING_FORMAT_MAGIC);
				lowerWriter.Write(SAVING_FORMAT_MAGIC);
				upperWriter.Write(SAVING_FORMAT_VERSION);
				lowerWriter.Write(SAVING_FORMAT_VERSION);
				upperWriter.Write(SAVING_FORMAT_PADDING);
				lowerWriter.Write(SAVING_FORMAT_PADDING);
				// Only version 1 available.
				SaveDataFileV1(upperWriter, lowerWriter);
			}
		}
	}

	/// <summary>
	/// Storable values are zeroed and the holder is refilled before reading; files are opened in
	/// Open mode, so a missing file throws, and callers should check Exists first.
	/// </summary>
	public void Load() {
		ResetStorableProperties();
		OnHolderInitialization(holder, false);
		// Dispatch loading routine based on file format versions.
		ushort version;
		using (BinaryReader upperReader = new BinaryReader(File.Open(upperSavePath, FileMode.Open))) {
			using (BinaryReader lowerReader = new BinaryReader(File.Open(lowerSavePath, FileMode.Open))) {
				// Throws SavingCorruptException when the headers differ between the files or the
				// magic does not match.
				version = CheckSavingFile(upperReader, lowerReader);
				if (version > 1) {
					throw new SavingNotSupportException();
				}
				switch (version) {
					case 1:
					LoadDataFileV1(upperReader, lowerReader);
					break;
					default:
					throw new SavingNotSupportException();
				}
				// Reached only if every record read and checked cleanly, since any mismatch throws
				// before this point.
				restored = true;
			}
		}
		var migratingHolder = new Holder();
		OnHolderInitialization(migratingHolder, false);
		// Check for newly added properties and migrate necessary fields to the most recent format.
		MigratePersistentableProperties();
		// Migration runs before this event, so handlers see every persistentable property with a
		// value, whether stored or default.
		OnGameLoaded(holder);
		initialized = true;
	}

	/// <summary>
	/// Unlike Load, the holder handlers run before the resets, and no file is read.
	/// </summary>
	public void Restart() {
		OnHolderInitialization(holder, true);
		ResetStorableProperties();
		// Sets every scalar persistentable property to its default, and Tutorial to 255 so that
		// all eight tutorial flags start on.
		ResetPersistentableProperties();
		OnGameLoaded(holder);
		initialized = true;
	}

	/// <summary>
	/// Replaces the holder, paths and flags, and assigns every event fresh; assigning from inside
	/// the class drops any handler that was added before.
	/// </summary>
	public override void Reset() {
		this.holder = new Holder();
		restored = false;
		initialized = false;
		upperSavePath = GetSavePath("game.sav");
		lowerSavePath = GetSavePath("game.vas");
		// The default initializer creates only the three dictionaries, with capacity 4, and
		// ignores the restart flag; the holder's timestamp lists are not created here.
		OnHolderInitialization = (Holder holder, bool restart) => {
			holder.teamCharacters = new Dictionary<ulong, ulong>(4);
			holder.collectedCharacters = new Dictionary<ulong, ulong>(4);
			holder.gameServiceAchievements = new Dictionary<ulong, ulong>(4);
		};
		OnGameLoaded = Delegate.Empty<Holder>;
		OnLighteningChange = Delegate.Empty<ulong>;
		OnScoreChange = Delegate.Empty<ulong>;
	}

	/// <summary>
	/// Sum of the two counters; for example, 5 free and 3 paid give 8.
	/// </summary>
	public ulong Lightenings {
		get {
			return FreeLightenings + PaidLightenings;
		}
	}

	/// <summary>
	/// Each tutorial property reads or flips one bit of Tutorial through GetTutorialField and
	/// SetTutorialField.
	/// </summary>
	public bool HideButtonsBeforeFirstGame {
		get {
			return GetTutorialField(TutorialStateFields.HideButtonsBeforeFirstGame);
		}
		set {
			SetTutorialField(TutorialStateFields.HideButtonsBeforeFirstGame, value);
		}
	}

	public bool ShowBattleTutorial {
		get {
			return GetTutorialField(TutorialStateFields.Battle);
		}
		set {
			SetTutorialField(TutorialStateFields.Battle, value);
		}
	}

	public bool ShowCharacterTutorial {
		get {
			return GetTutorialField(TutorialStateFields.Character);
		}
		set {
			SetTutorialField(TutorialStateFields.Character, value);
		}
	}

	public bool ShowGachaTutorial {
		get {
			return GetTutorialField(TutorialStateFields.Gacha);
		}
		set {
			SetTutorialField(TutorialStateFields.Gacha, value);
		}
	}

	public bool ShowGiftTutorial {
		get {
			return GetTutorialField(TutorialStateFields.Gift);
		}
		set {
			SetTutorialField(TutorialStateFields.Gift, value);
		}
	}

	public bool ShowFacebookTutorial {
		get {
			return GetTutorialField(TutorialStateFields.Facebook);
		}
		set {
			SetTutorialField(TutorialStateFields.Facebook, value);
		}
	}

	public bool ShowQuestTutorial {
		get {
			return GetTutorialField(TutorialStateFields.Quest);
		}
		set {
			SetTutorialField(TutorialStateFields.Quest, value);
		}
	}

	public bool ShowGameCenterTutorial {
		get {
			return GetTutorialField(TutorialStateFields.GameCenter);
		}
		set {
			SetTutorialField(TutorialStateFields.GameCenter, value);
		}
	}

	/// <summary>
	/// Storable values are not written by SaveDataFileV1, which keeps only PersistentableAttribute
	/// items, and Load and Restart reset them to zero.
	/// </summary>
	[Storable(unchecked ((ulong)3003557600369650419L))]
	public ulong CurrentScore {
		get {
			return GenuineManager.Instance.Get(this, "CurrentScore");
		}
		set {
			GenuineManager.Instance.Set(this, "CurrentScore", value);
			OnScoreChange(value); 			
		}
	}

	[Storable(unchecked ((ulong)6175961077586445111L))]
	public ulong RoundCombo {
		get {
			return GenuineManager.Instance.Get(this, "RoundCombo");
		}
		set {
			GenuineManager.Instance.Set(this, "RoundCombo", value);
		}
	}

	[Storable(unchecked ((ulong)5664146706278470312L))]
	public ulong RoundLightenings {
		get {
			return GenuineManager.Instance.Get(this, "RoundLightenings");
		}
		set {
			GenuineManager.Instance.Set(this, "RoundLightenings", value);
		}
	}

	/// <summary>
	/// Each bool property stores one of two fixed 64-bit codes instead of 0 or 1; the getter
	/// returns true only on an exact match with the true code, so any other stored value reads as
	/// false.
	/// </summary>
	[Persistentable(unchecked ((ulong)11261898632370215739L), unchecked ((ulong)17281989183333176680L), unchecked ((ulong)7356015525437425015L))]
	public bool MusicMute {
		get {
			return GenuineManager.Instance.Get(this, "MusicMute") == unchecked ((UInt64)4721176228807725000L);
		}
		set {
			GenuineManager.Instance.Set(this, "MusicMute", value ? (UInt64)4721176228807725000L : (UInt64)4235313374937425480L);
		}
	}

	[Persistentable(unchecked ((ulong)6410519188920385404L), unchecked ((ulong)14961915835451666825L), unchecked ((ulong)2292680357031045738L))]
	public bool SoundMute {
		get {
			return GenuineManager.Instance.Get(this, "SoundMute") == unchecked ((UInt64)7631311737560915911L);
		}
		set {
			GenuineManager.Instance.Set(this, "SoundMute", value ? (UInt64)7631311737560915911L : unchecked ((UInt64)(-7356665237651446875L)));
		}
	}

	/// <summary>
	/// enUS and zhTW each map to a fixed code; setting any other locale stores a third code, which
	/// reads back as Locale.Unknown because the getter matches only the first two.
	/// </summary>
	[Persistentable(unchecked ((ulong)18408447409817053684L), unchecked ((ulong)17942202541247273668L), unchecked ((ulong)16715327205413888585L))]
	public Locale Language {
		get {
			return Switch
				.On(GenuineManager.Instance.Get(this, "Language"))
				.Case(unchecked ((UInt64)7887239831054898542L)).Then(Locale.enUS)
				.Case(unchecked ((UInt64)12493722239272416412L)).Then(Locale.zhTW)
				.Default(Locale.Unknown);
		}
		set {
			GenuineManager.Instance.Set(this, "Language", Switch
				.On(value)
				.Case(Locale.enUS).Then(unchecked ((UInt64)7887239831054898542L))
				.Case(Locale.zhTW).Then(unchecked ((UInt64)12493722239272416412L))
				.Default(unchecked ((UInt64)9545979926668624580L)));
		}
	}

	[Persistentable(unchecked ((ulong)2493133309189669734L), unchecked ((ulong)14692234478279011438L), unchecked ((ulong)10942705854671400002L))]
	public bool Reminder {
		get {
			return GenuineManager.Instance.Get(this, "Reminder") == unchecked ((UInt64)4995215790387175842L);
		}
		set {
			GenuineManager.Instance.Set(this, "Reminder", value ? (UInt64)4995215790387175842L : (UInt64)6569773109634146083L);
		}
	}

	/// <summary>
	/// A bit field of tutorial flags, indexed by TutorialStateFields.
	/// </summary>
	[Persistentable(unchecked ((ulong)10528458720858592483L), unchecked ((ulong)15503664451338019276L), unchecked ((ulong)16449302059367132962L))]
	public ulong Tutorial {
		get {
			return GenuineManager.Instance.Get(this, "Tutorial");
		}
		set {
			// Only the low 8 bits are kept; for example, Restart's all-ones value is stored as
			// 255.
			GenuineManager.Instance.Set(this, "Tutorial", value & 255);
		}
	}

	[Persistentable(unchecked ((ulong)10635618614993562498L), unchecked ((ulong)5895062956797289062L), unchecked ((ulong)6178087203247173593L))]
	public bool Avatar {
		get {
			return GenuineManager.Instance.Get(this, "Avatar") == unchecked ((UInt64)8747256997359823752L);
		}
		set {
			GenuineManager.Instance.Set(this, "Avatar", value ? (UInt64)8747256997359823752L : (UInt64)2836813772042196627L);
		}
	}

	/// <summary>
	/// The event gets the new total; for example, setting 5 while paid is 3 raises it with 8.
	/// </summary>
	[Persistentable(unchecked ((ulong)6185748994238355059L), unchecked ((ulong)6907349273724872518L), unchecked ((ulong)7515481848905021745L))]
	public ulong FreeLightenings {
		get {
			return GenuineManager.Instance.Get(this, "FreeLightenings");
		}
		set {
			GenuineManager.Instance.Set(this, "FreeLightenings", value);
			if (initialized) {
				OnLighteningChange(value + PaidLightenings);
			}
		}
	}

	[Persistentable(unchecked ((ulong)15386222132580161640L), unchecked ((ulong)1327496952274372316L), unchecked ((ulong)12061874745466567119L))]
	public ulong PaidLightenings {
		get {
			return GenuineManager.Instance.Get(this, "PaidLightenings");
		}
		set {
			GenuineManager.Instance.Set(this, "PaidLightenings", value);
			if (initialized) {
				OnLighteningChange(value + FreeLightenings);
			}
		}
	}

	[Persistentable(unchecked ((ulong)13769359260953785278L), unchecked ((ulong)9848772784474516633L), unchecked ((ulong)2160178314354465813L))]
	public ulong HighestScore {
		get {
			return GenuineManager.Instance.Get(this, "HighestScore");
		}
		set {
			GenuineManager.Instance.Set(this, "HighestScore", value);
		}
	}

	[Persistentable(unchecked ((ulong) 14697590510731902642L), unchecked ((ulong) 10725775163878421590L), unchecked ((ulong) 15881778658966987207L))]
	public ulong HighestLevel {
		get {
			return GenuineManager.Instance.Get(this, "HighestLevel");
		}
		set {
			GenuineManager.Instance.Set(this, "HighestLevel", value);
		}
	}

	[Persistentable(unchecked ((ulong)5089714597345686130L), unchecked ((ulong)5582703337492445484L), unchecked ((ulong)1591217943898637882L))]
	public ulong LastOpenTimestamp {
		get {
			return GenuineManager.Instance.Get(this, "LastOpenTimestamp");
		}
		set {
			GenuineManager.Instance.Set(this, "LastOpenTimestamp", value);
		}
	}

	[Persistentable(unchecked ((ulong)5089714597345686130L), unchecked ((ulong)5582703337492445484L), unchecked ((ulong)1591217943898637882L))]
	public ulong FirstPlayTimestamp {
		get {
			return GenuineManager.Instance.Get(this, "FirstPlayTimestamp");
		}
		set {
			GenuineManager.Instance.Set(this, "FirstPlayTimestamp", value);
		}
	}

	[Persistentable(unchecked ((ulong)13499099750010164664L), unchecked ((ulong)13207878717996708140L), unchecked ((ulong)2037237458577698113L))]
	public ulong AdvertisementWatchedCount {
		get {
			return GenuineManager.Instance.Get(this, "AdvertisementWatchedCount");
		}
		set {
			GenuineManager.Instance.Set(this, "AdvertisementWatchedCount", value);
		}
	}

	/// <summary>
	/// Stored as ulong; each read builds a new List&lt;long&gt; through Cast, so changing the
	/// returned list has no effect until it is assigned back.
	/// </summary>
	[Persistentable(unchecked ((ulong)4063371536622500009L), unchecked ((ulong)2734871175714931582L), unchecked ((ulong)12801920054966361441L))]
	public List<long> AdvertisementWatchedTimestamps {
		get {
			return Cast(GenuineManager.Instance.Get(this, "AdvertisementWatchedTimestamps", holder.advertisementWatchedTimestamps), timestamp => (long)timestamp);
		}
		set {
			GenuineManager.Instance.Set(this, "AdvertisementWatchedTimestamps", Cast(value, timestamp => (ulong)timestamp));
		}
	}

	[Persistentable(unchecked ((ulong)4531807701825625705L), unchecked ((ulong)12153349401307519022L), unchecked ((ulong)10750070788836410618L))]
	public ulong GiftReceivedCount {
		get {
			return GenuineManager.Instance.Get(this, "GiftReceivedCount");
		}
		set {
			GenuineManager.Instance.Set(this, "GiftReceivedCount", value);
		}
	}

	[Persistentable(unchecked ((ulong)9463932213699910071L), unchecked ((ulong)16326457560782914427L), unchecked ((ulong)14639314153915672874L))]
	public List<long> GiftReceivedTimestamps {
		get {
			return Cast(GenuineManager.Instance.Get(this, "GiftReceivedTimestamps", holder.giftReceivedTimestamps), timestamp => (long)timestamp);
		}
		set {
			GenuineManager.Instance.Set(this, "GiftReceivedTimestamps", Cast(value, timestamp => (ulong)timestamp));
		}
	}

	[Persistentable(unchecked ((ulong)18177222729255179466L), unchecked ((ulong)15769218709686791549L), unchecked ((ulong)2983654225595765544L))]
	public ulong CurrentReceivedQuest {
		get {
			return GenuineManager.Instance.Get(this, "CurrentReceivedQuest");
		}
		set {
			GenuineManager.Instance.Set(this, "CurrentReceivedQuest", value);
		}
	}

	[Persistentable(unchecked ((ulong)10731259684003919701L), unchecked ((ulong)11613987245531841486L), unchecked ((ulong)14236267084772633955L))]
	public ulong QuestFinishedCount {
		get {
			return GenuineManager.Instance.Get(this, "QuestFinishedCount");
		}
		set {
			GenuineManager.Instance.Set(this, "QuestFinishedCount", value);
		}
	}

	[Persistentable(unchecked ((ulong)13656930754462416401L), unchecked ((ulong)13321071086002127782L), unchecked ((ulong)6095404032440216701L))]
	public List<long> QuestFinishedTimestamps {
		get {
			return Cast(GenuineManager.Instance.Get(this, "QuestFinishedTimestamps", holder.questFinishedTimestamps), timestamp => (long)timestamp);
		}
		set {
			GenuineManager.Instance.Set(this, "QuestFinishedTimestamps", Cast(value, timestamp => (ulong)timestamp));
		}
	}

	/// <summary>
	/// The holder's dictionary is passed along with the name, and the result is returned without
	/// conversion.
	/// </summary>
	[Persistentable(unchecked ((ulong)5375383151143275464L), unchecked ((ulong)6783766552004842152L), unchecked ((ulong)13686878857387826231L))]
	public Dictionary<ulong, ulong> CollectedCharacters {
		get {
			return GenuineManager.Instance.Get(this, "CollectedCharacters", holder.collectedCharacters);
		}
		set {
			GenuineManager.Instance.Set(this, "CollectedCharacters", value);
		}
	}

	[Persistentable(unchecked ((ulong)13107288277747348393L), unchecked ((ulong)17452439471083392712L), unchecked ((ulong)9033784588760470893L))]
	public Dictionary<ulong, ulong> GameServiceAchievements {
		get {
			return GenuineManager.Instance.Get(this, "GameServiceAchievements", holder.gameServiceAchievements);
		}
		set {
			GenuineManager.Instance.Set(this, "GameServiceAchievements", value);
		}
	}

	/// <summary>
	/// Stored as ulong pairs; colors go through int to and from UnitColor, and ids are narrowed to
	/// uint on read. Each read is a new dictionary.
	/// </summary>
	[Persistentable(unchecked ((ulong)5531063815353365711L), unchecked ((ulong)10789591516269303273L), unchecked ((ulong)3264247693666923793L))]
	public Dictionary<UnitColor, uint> TeamCharacters {
		get {
			return Cast(GenuineManager.Instance.Get(this, "TeamCharacters", holder.teamCharacters), color => (UnitColor)(int)color, id => (uint)id);
		}
		set {
			GenuineManager.Instance.Set(this, "TeamCharacters", Cast(value, color => (ulong)(int)color, id => (ulong)id));
		}
	}

	/// <summary>
	/// Counts the stored items whose property name matches; migration compares this with the number
	/// of entries in the holder's default dictionary.
	/// </summary>
	protected int CountStoredItems(string name) {
		var count = 0;
		foreach (var item in GenuineManager.Instance.Iterate()) {
			if (name == item.property) {
				count += 1;
			}
		}
		return count;
	}

	/// <summary>
	/// Assigning CurrentScore raises OnScoreChange with 0.
	/// </summary>
	protected void ResetStorableProperties() {
		CurrentScore = 0;
		RoundCombo = 0;
		RoundLightenings = 0;
	}

	protected void ResetPersistentableProperties() {
		MusicMute = false;
		SoundMute = false;
		Reminder = false;
		// -1 is all ones, which the Tutorial setter masks to 255.
		Tutorial = unchecked ((UInt64)(-1));
		Avatar = false;
		Language = GetDeviceLanguage();
		HighestScore = 0;
		HighestLevel = 0;
		FreeLightenings = 0;
		PaidLightenings = 0;
		GiftReceivedCount = 0;
		QuestFinishedCount = 0;
		CurrentReceivedQuest = 0;
		AdvertisementWatchedCount = 0;
		LastOpenTimestamp = 0;
		FirstPlayTimestamp = 0;
	}

	/// <summary>
	/// Compares what GenuineManager holds with the properties the type declares, then gives a
	/// default to each persistentable property with no stored value and merges default dictionary
	/// entries into stored ones whose count differs.
	/// </summary>
	protected void MigratePersistentableProperties() {
		// After the first two loops, false means stored and still declared, and true means
		// declared but not stored.
		var presentPersistentableProperties = new Dictionary<string, bool>(64);
		// Get all stored and present persistentable properties.
		foreach (var item in GenuineManager.Instance.Iterate()) {
			var property = GetType().GetProperty(item.property);
			if (Attribute.IsDefined(property, typeof(PersistentableAttribute)) && !presentPersistentableProperties.ContainsKey(item.property))
				// Avoid false positive while deprecating fields, so check if persistentable attribute is attached.
				presentPersistentableProperties.Add(item.property, true);
		}
		// Add all available persistentable properties into the present persistentable properties.
		foreach (var property in GetType().GetProperties()) {
			// A name already added by the first loop is switched to false here; any other public
			// property is added as true, and the PersistentableAttribute check below filters out
			// the rest.
			var name = property.Name;
			if (presentPersistentableProperties.ContainsKey(name))
				presentPersistentableProperties[name] = false;
			else
				presentPersistentableProperties.Add(name, true);
		}
		foreach (var item in presentPersistentableProperties) {
			var property = GetType().GetProperty(item.Key);
			// Only bool, ulong, Locale and Dictionary<ulong, ulong> get values here; the
			// List<long> and Dictionary<UnitColor, uint> properties are left unchanged.
			if (Attribute.IsDefined(property, typeof(PersistentableAttribute))) {
				var propertyType = property.PropertyType;
				// Example: CollectedCharacters with no stored items is set from the holder field
				// collectedCharacters.
				if (item.Value) {
					// Initialize values for those items that don't have stored value yet.
					if (propertyType == typeof(bool))
						property.SetValue(this, false, null);
					else if (propertyType == typeof(ulong))
						property.SetValue(this, (ulong)0, null);
					else if (propertyType == typeof(Locale))
						property.SetValue(this, GetDeviceLanguage(), null);
					// For dictionary, take the default holder value.
					else if (propertyType == typeof(Dictionary<ulong, ulong>))
						property.SetValue(this, holder.GetType().GetField(char.ToLowerInvariant(item.Key[0]) + item.Key.Substring(1)).GetValue(holder) as Dictionary<ulong, ulong>, null);
				} else if (propertyType == typeof(Dictionary<ulong, ulong>)) {
					// Fill all the default values into dictionary.
					var dictionary = holder.GetType().GetField(char.ToLowerInvariant(item.Key[0]) + item.Key.Substring(1)).GetValue(holder) as Dictionary<ulong, ulong>;
					// For example, a default dictionary with 3 entries and 2 stored items triggers
					// Merge.
					if (CountStoredItems(item.Key) != dictionary.Count)
						GenuineManager.Instance.Merge(this, item.Key, dictionary);
				}
			}
		}
	}

	protected bool GetTutorialField(TutorialStateFields field) {
		// The shift is applied before the AND; for example, Gacha (3) tests mask 8.
		return (Tutorial & 1UL << (int)field) != 0;
	}

	/// <summary>
	/// Reads Tutorial, sets or clears one bit and writes it back, so the setter's 8-bit mask
	/// applies to every change.
	/// </summary>
	protected void SetTutorialField(TutorialStateFields field, bool value) {
		if (value) {
			Tutorial |= 1UL << (int)field;
		} else {
			Tutorial &= ~(1UL << (int)field);
		}
	}

	/// <summary>
	/// Always returns a new list of the same length and order; the input is not modified.
	/// </summary>
	protected List<CastValue> Cast<Value, CastValue>(IList<Value> list, Caster<Value, CastValue> caster) {
		var result = new List<CastValue>();
		foreach (var value in list) {
			result.Add(caster(value));
		}
		return result;
	}

	/// <summary>
	/// Keys that convert to the same value make Dictionary.Add throw.
	/// </summary>
	protected Dictionary<CastKey, CastValue> Cast<Key, Value, CastKey, CastValue>(IDictionary<Key, Value> dictionary, Caster<Key, CastKey> keyCaster, Caster<Value, CastValue> valueCaster) {
		var result = new Dictionary<CastKey, CastValue>();
		foreach (var keyValuePair in dictionary) {
			result.Add(keyCaster(keyValuePair.Key), valueCaster(keyValuePair.Value));
		}
		return result;
	}

	public delegate Result Caster<Arg, Result>(Arg arg);

	#region File Format Related Functions

	/// <summary>
	/// The length checks come before the ToUInt32 calls, so the short-circuit OR converts magic
	/// values only when they have four bytes; the upper version is returned once both files agree.
	/// </summary>
	protected ushort CheckSavingFile(BinaryReader upperReader, BinaryReader lowerReader) {
		var upperMagic = upperReader.ReadBytes(SAVING_FORMAT_MAGIC.Length);
		var lowerMagic = lowerReader.ReadBytes(SAVING_FORMAT_MAGIC.Length);
		var upperVersion = upperReader.ReadUInt16();
		var lowerVersion = lowerReader.ReadUInt16();
		var upperPadding = upperReader.ReadUInt16();
		var lowerPadding = lowerReader.ReadUInt16();
		if (upperVersion != lowerVersion ||
			upperPadding != lowerPadding ||
			upperMagic.Length != SAVING_FORMAT_MAGIC.Length ||
			lowerMagic.Length != SAVING_FORMAT_MAGIC.Length ||
			BitConverter.ToUInt32(upperMagic, 0).CompareTo(BitConverter.ToUInt32(SAVING_FORMAT_MAGIC, 0)) != 0 ||
			BitConverter.ToUInt32(lowerMagic, 0).CompareTo(BitConverter.ToUInt32(SAVING_FORMAT_MAGIC, 0)) != 0) {
			throw new SavingCorruptException();
		}
		return upperVersion;
	}

	/// <summary>
	/// Each record holds the property name in plain text, the encrypted name, padding, data and
	/// item checksum, then the encrypted length of an MD5 hash, then the encrypted hash; the
	/// passphrase goes into the hash but is never written.
	/// </summary>
	protected void SaveDataFileV1(BinaryWriter upperWriter, BinaryWriter lowerWriter) {
		using (var hasher = MD5.Create()) {
			foreach (var item in GenuineManager.Instance.Iterate()) {
				var property = GetType().GetProperty(item.property);
				if (Attribute.IsDefined(property, typeof(PersistentableAttribute))) {
					// Check if the stored value has corresponding persistentable property.
					var attribute = (PersistentableAttribute)GenuineManager.Instance.GetPropertyAttribute(this, item.name, item.property);
					// A stored item whose property has the attribute but for which GenuineManager
					// returns no attribute stops the save with SavingCorruptException, which
					// leaves both files truncated partway.
					if (attribute != null) {
						ulong secret = attribute.secret;
						ulong passphrase = attribute.passphrase;
						// Each hash covers four 64-bit values, which is 32 bytes of input and a
						// 16-byte MD5 result.
						var upperChecksum = Checksum(new ulong[] { item.padding, item.upperData, item.upperChecksum, passphrase }, hasher);
						var lowerChecksum = Checksum(new ulong[] { item.padding, item.lowerData, item.lowerChecksum, passphrase }, hasher);
						upperWriter.Write(item.property); // As plain text so it can be able to check if still been the original version of item.
						lowerWriter.Write(item.property); // As plain text so it can be able to check if still been the original version of item.
						upperWriter.Write(Encrypt(item.name, secret));
						lowerWriter.Write(Encrypt(item.name, secret));
						upperWriter.Write(Encrypt(item.padding, secret));
						lowerWriter.Write(Encrypt(item.padding, secret));
						// From here the files differ: each gets its own data and checksum, while
						// the name and padding are the same.
						upperWriter.Write(Encrypt(item.upperData, secret));
						lowerWriter.Write(Encrypt(item.lowerData, secret));
						upperWriter.Write(Encrypt(item.upperChecksum, secret));
						lowerWriter.Write(Encrypt(item.lowerChecksum, secret));
						// BinaryWriter writes a byte array with no length prefix, so this
						// encrypted length is what lets the loader know how many hash bytes to
						// read.
						upperWriter.Write(Encrypt((ulong)upperChecksum.Length, secret));
						lowerWriter.Write(Encrypt((ulong)lowerChecksum.Length, secret));
						upperWriter.Write(Encrypt(upperChecksum, secret));
						lowerWriter.Write(Encrypt(lowerChecksum, secret));
					} else {
						throw new SavingCorruptException();
					}
				}
			}
		}
	}

	protected void LoadDataFileV1(BinaryReader upperReader, BinaryReader lowerReader) {
		// Records are read until either stream reaches its end; each record must name the same
		// property in both files.
		using (var hasher = MD5.Create()) {
			// Since we didn't save the length of the saving, loop-based file reading it is.
			while (upperReader.BaseStream.Position != upperReader.BaseStream.Length && lowerReader.BaseStream.Position != lowerReader.BaseStream.Length) {
				var upperProperty = upperReader.ReadString();
				var lowerProperty = lowerReader.ReadString();
				// A name with no matching property on this type is treated as a removed property
				// and skipped.
				var property = GetType().GetProperty(upperProperty);
				if (upperProperty != lowerProperty) {
					throw new SavingCorruptException();
				}
				if (property == null) {
					// It's a deprecated property.
					ulong secret = DeprecatedFieldSecrets(upperProperty);
					// Since we already have stored persistent data, this secret shouldn't be zero.
					upperReader.ReadString();
					// Skips the encrypted name and the three encrypted values without decoding
					// them; only the hash length has to be decrypted, with the key for that name,
					// to know how many bytes to skip.
					upperReader.ReadUInt64();
					upperReader.ReadUInt64();
					upperReader.ReadUInt64();
					lowerReader.ReadString();
					lowerReader.ReadUInt64();
					lowerReader.ReadUInt64();
					lowerReader.ReadUInt64();
					// We need to read the size while consuming the byte array, otherwise it would just be a dead loop.
					upperReader.ReadBytes((int)Decrypt(upperReader.ReadUInt64(), secret));
					lowerReader.ReadBytes((int)Decrypt(lowerReader.ReadUInt64(), secret));
				} else {
					// A record for a declared property without PersistentableAttribute makes the
					// load fail.
					var attribute = (PersistentableAttribute)Attribute.GetCustomAttribute(property, typeof(PersistentableAttribute));
					if (attribute != null) {
						ulong secret = attribute.secret;
						ulong passphrase = attribute.passphrase;
						// Decryption uses the same secret as Save, so a file written under a
						// different attribute key fails the checks below.
						var upperName = Decrypt(upperReader.ReadString(), secret);
						var lowerName = Decrypt(lowerReader.ReadString(), secret);
						var upperPadding = Decrypt(upperReader.ReadUInt64(), secret);
						var lowerPadding = Decrypt(lowerReader.ReadUInt64(), secret);
						var upperData = Decrypt(upperReader.ReadUInt64(), secret);
						var lowerData = Decrypt(lowerReader.ReadUInt64(), secret);
						var upperChecksum = Decrypt(upperReader.ReadUInt64(), secret);
						var lowerChecksum = Decrypt(lowerReader.ReadUInt64(), secret);
						// Reads the encrypted length, decrypts it, reads that many bytes and
						// decrypts them to get the stored hash.
						var upperChunk = Decrypt(upperReader.ReadBytes((int)Decrypt(upperReader.ReadUInt64(), secret)), secret);
						var lowerChunk = Decrypt(lowerReader.ReadBytes((int)Decrypt(lowerReader.ReadUInt64(), secret)), secret);
						// Data and checksums may differ between the files, but name and padding
						// must match.
						if (upperName != lowerName || upperPadding != lowerPadding) {
							throw new SavingCorruptException();
						}
						// Both files must reproduce their own MD5 over padding, data, item
						// checksum and passphrase; a failure in either throws.
						if (Checksum(new ulong[] { upperPadding, upperData, upperChecksum, passphrase }, hasher, upperChunk) && Checksum(new ulong[] { lowerPadding, lowerData, lowerChecksum, passphrase }, hasher, lowerChunk)) {
							// Name, property and padding come from the upper file, which the check
							// above showed agrees with the lower file on name and padding.
							GenuineManager.Instance.Restore(this, new GenuineManager.PropertyTuple(upperName, upperProperty, upperPadding, upperData, upperChecksum, lowerData, lowerChecksum));
						} else {
							throw new SavingCorruptException();
						}
					} else {
						throw new SavingCorruptException();
					}
				}
			}
		}
	}

	// Used for checksum generation.
	protected byte[] Checksum(ulong[] data, HashAlgorithm hasher) {
		// Appends each value's 8 bytes in the machine's byte order and returns the MD5 hash of the
		// result.
		var payload = new List<byte>();
		foreach (var datum in data)
			payload.AddRange(new List<byte>(BitConverter.GetBytes(datum)));
		return hasher.ComputeHash(payload.ToArray());
	}

	// Used for checksum verification.
	protected bool Checksum(ulong[] data, HashAlgorithm hasher, byte[] checksum) {
		// Recomputes the hash from the values and compares it byte by byte with the stored one.
		return Compare(checksum, Checksum(data, hasher));
	}

	// Used for data section
	protected ulong Encrypt(ulong data, ulong key) {
		// Moves each data byte to a new position and XORs it with a chosen key byte; Decrypt does
		// the reverse mapping, so Decrypt(Encrypt(x, k), k) returns x.
		return (ulong)((byte)(data >> 8 * 3) ^ (byte)(key >> 8 * 0)) << 8 * 7
            | (ulong)((byte)(data >> 8 * 4) ^ (byte)(key >> 8 * 2)) << 8 * 6
            | (ulong)((byte)(data >> 8 * 6) ^ (byte)(key >> 8 * 7)) << 8 * 5
            | (ulong)((byte)(data >> 8 * 2) ^ (byte)(key >> 8 * 6)) << 8 * 4
            | (ulong)((byte)(data >> 8 * 7) ^ (byte)(key >> 8 * 5)) << 8 * 3
            | (ulong)((byte)(data >> 8 * 5) ^ (byte)(key >> 8 * 1)) << 8 * 2
            | (ulong)((byte)(data >> 8 * 0) ^ (byte)(key >> 8 * 4)) << 8 * 1
            | (ulong)((byte)(data >> 8 * 1) ^ (byte)(key >> 8 * 3)) << 8 * 0;
	}

	// Used for checksum
	protected byte[] Encrypt(byte[] data, ulong key) {
		// A running stream cipher over an 8-byte key: each output byte is the input XOR the
		// current key byte, after which that key byte is XORed with the plain byte.
		var encrypted = new byte[data.Length];
		var skey = ConstructSecretKey(key);
		Buffer.BlockCopy(data, 0, encrypted, 0, data.Length);
		for (int i = 0; i < data.Length; ++i) {
			// Key length is 8, a power of two, so the mask cycles through slots 0 to 7; byte 8
			// uses slot 0 again, which now holds the original key byte XOR plain byte 0.
			var k = i & (skey.Length - 1);
			var temp = skey[k];
			skey[k] ^= encrypted[i];
			encrypted[i] ^= temp;
		}
		return encrypted;
	}

	// Used for string fields.
	protected string Encrypt(string data, ulong key) {
		// Works on the raw two-byte code units of the string, so the result has the same number of
		// characters.
		var bytes = new byte[data.Length * sizeof(char)];
		var characters = new char[data.Length];
		Buffer.BlockCopy(data.ToCharArray(), 0, bytes, 0, bytes.Length);
		Buffer.BlockCopy(Encrypt(bytes, key), 0, characters, 0, bytes.Length);
		return new string(characters);
	}

	protected ulong Decrypt(ulong data, ulong key) {
		// Reverses each byte move and XOR in Encrypt; for example, output byte 7 takes input byte
		// 3 XOR key byte 5, which undoes Encrypt's byte 3 moving to byte 3 with key byte 5.
		return (ulong)((byte)(data >> 8 * 3) ^ (byte)(key >> 8 * 5)) << 8 * 7
            | (ulong)((byte)(data >> 8 * 5) ^ (byte)(key >> 8 * 7)) << 8 * 6
            | (ulong)((byte)(data >> 8 * 2) ^ (byte)(key >> 8 * 1)) << 8 * 5
            | (ulong)((byte)(data >> 8 * 6) ^ (byte)(key >> 8 * 2)) << 8 * 4
            | (ulong)((byte)(data >> 8 * 7) ^ (byte)(key >> 8 * 0)) << 8 * 3
            | (ulong)((byte)(data >> 8 * 4) ^ (byte)(key >> 8 * 6)) << 8 * 2
            | (ulong)((byte)(data >> 8 * 0) ^ (byte)(key >> 8 * 3)) << 8 * 1
            | (ulong)((byte)(data >> 8 * 1) ^ (byte)(key >> 8 * 4)) << 8 * 0;
	}

	/// <summary>
	/// Mirrors the byte-array Encrypt: the plain byte is recovered first and then folded into the
	/// key slot, so the key changes in the same sequence as during encryption.
	/// </summary>
	protected byte[] Decrypt(byte[] data, ulong key) {
		var decrypted = new byte[data.Length];
		var skey = ConstructSecretKey(key);
		Buffer.BlockCopy(data, 0, decrypted, 0, data.Length);
		for (int i = 0; i < data.Length; ++i) {
			var k = i & (skey.Length - 1);
			decrypted[i] ^= skey[k];
			skey[k] ^= decrypted[i];
		}
		return decrypted;
	}

	protected string Decrypt(string data, ulong key) {
		// Same code-unit round trip as the string Encrypt, so the decrypted string has the same
		// length.
		var bytes = new byte[data.Length * sizeof(char)];
		var characters = new char[data.Length];
		Buffer.BlockCopy(data.ToCharArray(), 0, bytes, 0, bytes.Length);
		Buffer.BlockCopy(Decrypt(bytes, key), 0, characters, 0, bytes.Length);
		return new string(characters);
	}

	protected bool Compare(byte[] checksum, byte[] hash) {
		// Null or different lengths count as a mismatch rather than throwing.
		if (hash == null || checksum == null || hash.Length != checksum.Length)
			return false;
		for (int i = 0; i < checksum.Length; ++i) {
			if (hash[i] != checksum[i])
				return false;
		}
		return true;
	}

	/// <summary>
	/// Takes the eight bytes of the key in a fixed shuffled order: bytes 1, 5, 7, 2, 4, 3, 6, 0.
	/// </summary>
	protected byte[] ConstructSecretKey(ulong key) {
		return new byte[]
			{
				(byte)(key >> 8 * 1), (byte)(key >> 8 * 5), (byte)(key >> 8 * 7), (byte)(key >> 8 * 2),
				(byte)(key >> 8 * 4), (byte)(key >> 8 * 3), (byte)(key >> 8 * 6), (byte)(key >> 8 * 0)
			};
	}

	/// <summary>
	/// Gives the key for property names that are no longer declared, so LoadDataFileV1 can decode
	/// their hash length and skip them; any other name returns 0.
	/// </summary>
	protected ulong DeprecatedFieldSecrets(string property) {
		switch (property) {
			case "LastAdvertisementWatchedTimestamp":
				return unchecked ((ulong)4063371536622500009L);
			default:
				return 0;
		}
	}

	#endregion

	/// <summary>
	/// Joins the game's persistent data directory and the file name with a forward slash.
	/// </summary>
	protected String GetSavePath(string filename) {
		return string.Format("{0}/{1}", Game.persistentDataPath, filename);
	}

	/// <summary>
	/// English maps to enUS and all three Chinese variants to zhTW; any other system language falls
	/// back to enUS.
	/// </summary>
	protected Locale GetDeviceLanguage() {
		return Switch
			.On(Application.systemLanguage)
			.Case(SystemLanguage.English).Then(Locale.enUS)
			.Case(SystemLanguage.Chinese).Then(Locale.zhTW)
			.Case(SystemLanguage.ChineseSimplified).Then(Locale.zhTW)
			.Case(SystemLanguage.ChineseTraditional).Then(Locale.zhTW)
			.Default(Locale.enUS);
	}

}
