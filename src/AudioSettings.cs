// Game class missing from the source, written from its callers: the music and sound clips.

using UnityEngine;

/// <summary>
/// The music and sound clips, one field a clip, looked up by <see cref="AudioMusicClip"/> and
/// <see cref="AudioSoundClip"/>. Declared in the global namespace, so the game's files see this
/// class rather than UnityEngine.AudioSettings.
/// </summary>
public class AudioSettings : ScriptableObject {

	/// <summary>
	/// Every clip field is serialized, so Unity fills it from this asset in the inspector; a field
	/// left unassigned holds null, and the indexers below hand that null back just as they do for
	/// an unmapped value.
	/// </summary>
	[SerializeField]
	protected AudioClip homeMusic;

	[SerializeField]
	protected AudioClip battleMusic;

	/// <summary>
	/// The sound fields follow, one for each case in the sound switch further down. Adding a sound
	/// needs a field here, a member of AudioSoundClip and a case, or the lookup falls to the
	/// default and yields null.
	/// </summary>
	[SerializeField]
	protected AudioClip enemyAttack;

	[SerializeField]
	protected AudioClip btnPress;

	[SerializeField]
	protected AudioClip ballClick;

	[SerializeField]
	protected AudioClip hyperSpace;

	[SerializeField]
	protected AudioClip specialBallSquare;

	[SerializeField]
	protected AudioClip specialBallCross;

	[SerializeField]
	protected AudioClip specialBallSameColor;

	[SerializeField]
	protected AudioClip squareClicked;

	[SerializeField]
	protected AudioClip crossClicked;

	[SerializeField]
	protected AudioClip sameColorClicked;

	[SerializeField]
	protected AudioClip clickError;

	[SerializeField]
	protected AudioClip enemyFly;

	[SerializeField]
	protected AudioClip characterAttack;

	[SerializeField]
	protected AudioClip enemyAttacked;

	[SerializeField]
	protected AudioClip newRecord;

	[SerializeField]
	protected AudioClip gasha;

	[SerializeField]
	protected AudioClip choosed;

	[SerializeField]
	protected AudioClip enemyShow;

	[SerializeField]
	protected AudioClip newCharacter;

	[SerializeField]
	protected AudioClip getLightening;

	[SerializeField]
	protected AudioClip scoreCounting;

	[SerializeField]
	protected AudioClip levelup;

	[SerializeField]
	protected AudioClip lotLighting;

	[SerializeField]
	protected AudioClip characterAttacked;

	[SerializeField]
	protected AudioClip levelupCollide;

	/// <summary>
	/// The ten boss attack clips each have their own field, read by their own numbered case
	/// (BossAttack_03 returns bossAttack_03), not by any index arithmetic.
	/// </summary>
	[SerializeField]
	protected AudioClip bossAttack_01;

	[SerializeField]
	protected AudioClip bossAttack_02;

	[SerializeField]
	protected AudioClip bossAttack_03;

	[SerializeField]
	protected AudioClip bossAttack_04;

	[SerializeField]
	protected AudioClip bossAttack_05;

	[SerializeField]
	protected AudioClip bossAttack_06;

	[SerializeField]
	protected AudioClip bossAttack_07;

	[SerializeField]
	protected AudioClip bossAttack_08;

	[SerializeField]
	protected AudioClip bossAttack_09;

	[SerializeField]
	protected AudioClip bossAttack_10;

	/// <summary>
	/// These are numbered variants kept apart from enemyAttack above, and each is reached through
	/// its own case.
	/// </summary>
	[SerializeField]
	protected AudioClip enemyAttack_01;

	[SerializeField]
	protected AudioClip enemyAttack_02;

	[SerializeField]
	protected AudioClip levelup_02;

	[SerializeField]
	protected AudioClip bubble;

	/// <summary>
	/// The clip of the music; none for <see cref="AudioMusicClip.Unknown"/>.
	/// </summary>
	public AudioClip this[AudioMusicClip clip] {
		// The switch runs on each read and caches nothing, so the result always follows what the
		// asset holds at that moment.
		get {
			switch (clip) {
			case AudioMusicClip.Home:
				return homeMusic;
			case AudioMusicClip.Battle:
				return battleMusic;
			// Only Home and Battle have clips. Unknown, and any number cast to AudioMusicClip
			// outside its named members, lands here and gets null rather than an exception.
			default:
				return null;
			}
		}
	}

	/// <summary>
	/// The clip of the sound; none for <see cref="AudioSoundClip.Unknown"/>.
	/// </summary>
	public AudioClip this[AudioSoundClip clip] {
		// Each case maps to the field whose name matches the enum member, differing only in the
		// case of its first letter (EnemyShow to enemyShow).
		get {
			switch (clip) {
			case AudioSoundClip.EnemyAttack:
				return enemyAttack;
			case AudioSoundClip.BtnPress:
				return btnPress;
			case AudioSoundClip.BallClick:
				return ballClick;
			case AudioSoundClip.HyperSpace:
				return hyperSpace;
			case AudioSoundClip.SpecialBallSquare:
				return specialBallSquare;
			case AudioSoundClip.SpecialBallCross:
				return specialBallCross;
			case AudioSoundClip.SpecialBallSameColor:
				return specialBallSameColor;
			case AudioSoundClip.SquareClicked:
				return squareClicked;
			case AudioSoundClip.CrossClicked:
				return crossClicked;
			case AudioSoundClip.SameColorClicked:
				return sameColorClicked;
			case AudioSoundClip.ClickError:
				return clickError;
			case AudioSoundClip.EnemyFly:
				return enemyFly;
			case AudioSoundClip.CharacterAttack:
				return characterAttack;
			case AudioSoundClip.EnemyAttacked:
				return enemyAttacked;
			case AudioSoundClip.NewRecord:
				return newRecord;
			case AudioSoundClip.Gasha:
				return gasha;
			case AudioSoundClip.Choosed:
				return choosed;
			case AudioSoundClip.EnemyShow:
				return enemyShow;
			case AudioSoundClip.NewCharacter:
				return newCharacter;
			case AudioSoundClip.GetLightening:
				return getLightening;
			case AudioSoundClip.ScoreCounting:
				return scoreCounting;
			case AudioSoundClip.Levelup:
				return levelup;
			case AudioSoundClip.LotLighting:
				return lotLighting;
			case AudioSoundClip.CharacterAttacked:
				return characterAttacked;
			case AudioSoundClip.LevelupCollide:
				return levelupCollide;
			case AudioSoundClip.BossAttack_01:
				return bossAttack_01;
			case AudioSoundClip.BossAttack_02:
				return bossAttack_02;
			case AudioSoundClip.BossAttack_03:
				return bossAttack_03;
			case AudioSoundClip.BossAttack_04:
				return bossAttack_04;
			case AudioSoundClip.BossAttack_05:
				return bossAttack_05;
			case AudioSoundClip.BossAttack_06:
				return bossAttack_06;
			case AudioSoundClip.BossAttack_07:
				return bossAttack_07;
			case AudioSoundClip.BossAttack_08:
				return bossAttack_08;
			case AudioSoundClip.BossAttack_09:
				return bossAttack_09;
			case AudioSoundClip.BossAttack_10:
				return bossAttack_10;
			case AudioSoundClip.EnemyAttack_01:
				return enemyAttack_01;
			case AudioSoundClip.EnemyAttack_02:
				return enemyAttack_02;
			case AudioSoundClip.Levelup_02:
				return levelup_02;
			case AudioSoundClip.Bubble:
				return bubble;
			// Unknown lands here, and so does any member without a case above. A new enum member
			// added without a case reads as null even if a clip was assigned to a new field.
			default:
				return null;
			}
		}
	}

}
