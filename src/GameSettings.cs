// Game class missing from the source, written from its callers: the rules and looks of the puzzle board.

using UnityEngine;

/// <summary>
/// Board and battle rules (board size, beat timing, barriers), the planet prefabs, the colours of
/// the combo hints and the links the game opens or shares.
/// </summary>
public class GameSettings : ScriptableObject {

	[SerializeField]
	protected int columns = 8;

	[SerializeField]
	protected int rows = 9;

	[SerializeField]
	protected int tempo = 20;

	[SerializeField]
	protected int threshold = 6;

	[SerializeField]
	protected int dangerRound = 1;

	[SerializeField]
	protected int barrierSize = 3;

	[SerializeField]
	protected float swappingWaitingTime = 0.1f;

	[SerializeField]
	protected float giphyUploadTimeout = 30f;

	[SerializeField]
	protected string gameShareLink = "https://example.com/game";

	[SerializeField]
	protected string appStoreLink = "https://play.google.com/store/apps/details?id=com.example.game";

	[SerializeField]
	protected GameObject referencePlanetPrefab;

	[SerializeField]
	protected GameObject squarePlanetPrefab;

	[SerializeField]
	protected GameObject crossPlanetPrefab;

	[SerializeField]
	protected GameObject sameColorPlanetPrefab;

	[SerializeField]
	protected GameObject barrierPlanetPrefab;

	/// <summary>
	/// Colours of the combo hint, indexed by <see cref="TEMPO"/>.
	/// </summary>
	[SerializeField]
	protected Color[] comboHintColors = new Color[] {
		new Color(1f, 0.84f, 0.2f, 1f),
		new Color(0.4f, 1f, 0.4f, 1f),
		new Color(0.4f, 0.8f, 1f, 1f),
		new Color(0.6f, 0.6f, 0.6f, 1f),
	};

	/// <summary>
	/// Colours of the combo number and word, indexed by <see cref="TEMPO"/>.
	/// </summary>
	[SerializeField]
	protected Color[] comboHintTextColors = new Color[] {
		new Color(1f, 0.9f, 0.3f, 1f),
		new Color(0.5f, 1f, 0.5f, 1f),
		new Color(0.5f, 0.85f, 1f, 1f),
		new Color(0.8f, 0.8f, 0.8f, 1f),
	};

	/// <summary>
	/// Number of board columns.
	/// </summary>
	public int Columns {
		get {
			return columns;
		}
	}

	/// <summary>
	/// Number of board rows.
	/// </summary>
	public int Rows {
		get {
			return rows;
		}
	}

	/// <summary>
	/// Ticks of one beat.
	/// </summary>
	public int Tempo {
		get {
			return tempo;
		}
	}

	/// <summary>
	/// Width in ticks of the window around a beat in which a tap is on time.
	/// </summary>
	public int Threshold {
		get {
			return threshold;
		}
	}

	/// <summary>
	/// Rounds left at or below which the danger countdown shows.
	/// </summary>
	public int DangerRound {
		get {
			return dangerRound;
		}
	}

	/// <summary>
	/// Most barriers on the board at once.
	/// </summary>
	public int BarrierSize {
		get {
			return barrierSize;
		}
	}

	/// <summary>
	/// Seconds to wait after new planets drop in.
	/// </summary>
	public float SwappingWaitingTime {
		get {
			return swappingWaitingTime;
		}
	}

	/// <summary>
	/// Seconds before an unfinished GIF upload is given up.
	/// </summary>
	public float GiphyUploadTimeout {
		get {
			return giphyUploadTimeout;
		}
	}

	/// <summary>
	/// Link sent along with a shared picture.
	/// </summary>
	public string GameShareLink {
		get {
			return gameShareLink;
		}
	}

	/// <summary>
	/// Store page opened by the rating button.
	/// </summary>
	public string AppStoreLink {
		get {
			return appStoreLink;
		}
	}

	/// <summary>
	/// Prefab of a board planet, also used for the beat reference planet.
	/// </summary>
	public GameObject ReferencePlanetPrefab {
		get {
			return referencePlanetPrefab;
		}
	}

	/// <summary>
	/// Prefab laid over a planet that turns into a special block; none for the plain colours.
	/// </summary>
	public GameObject GetPlanetPrefab(BLOCK_DEFINE type) {
		switch (type) {
		case BLOCK_DEFINE.SQUARE:
			return squarePlanetPrefab;
		case BLOCK_DEFINE.CROSS:
			return crossPlanetPrefab;
		case BLOCK_DEFINE.SAME_COLOR:
			return sameColorPlanetPrefab;
		case BLOCK_DEFINE.BARRIER:
			return barrierPlanetPrefab;
		default:
			return null;
		}
	}

	/// <summary>
	/// Colour of the combo hint for a tap of the given timing.
	/// </summary>
	public Color GetComboHintColors(TEMPO tempo) {
		return comboHintColors[(int)tempo];
	}

	/// <summary>
	/// Colour of the combo hint when no planet was cleared (the colour of a miss).
	/// </summary>
	public Color GetComboHintColors() {
		return GetComboHintColors(TEMPO.Miss);
	}

	/// <summary>
	/// Colour of the combo number and word for a tap of the given timing.
	/// </summary>
	public Color GetComboHintTextColors(TEMPO tempo) {
		return comboHintTextColors[(int)tempo];
	}

}
