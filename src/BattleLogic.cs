/*
 * Holds the puzzle rules for a grid of colour codes indexed [column, row]. It covers flood-fill
 * counting of a connected same-colour group, detecting whether any move remains, picking a random
 * usable cell, and damage from block count and combo rate. Codes 0 to 3 are plain colours. Higher
 * codes other than the barrier count as special blocks, which always count as a move. The
 * neighbour offsets are filled in Start, so Start must run before CheckBlock or CheckSquare. Music
 * and tempo settings come from inspector lists looked up by level.
 */
using System.Collections.Generic;
using System.Linq;
using Elnedor.Unity.Utilities;
using UnityEngine;

public class BattleLogic : MonoBehaviour
{
	[SerializeField]
	protected float idleTempo;

	[SerializeField]
	protected float playTempo;

	[SerializeField]
	protected BattleLogic.ClickNumSetting clickNum;

	[SerializeField]
	protected List<BattleLogic.MusicSetting> musicSettings;

	[SerializeField]
	protected List<BattleLogic.ComboAttackSetting> comboAttackSettings;

	/// <summary>
	/// With aryPosY, lists the offsets of the four orthogonal neighbours. The initialisers leave
	/// every offset at zero until Start fills them.
	/// </summary>
	private int[] aryPosX = new int[4];

	private int[] aryPosY = new int[4];

	[System.Serializable]
	protected class ComboAttackSetting
	{
		/// <summary>
		/// The Rate applies from this combo count upward; see CountComboRate.
		/// </summary>
		public int Combo;
		public float Rate;
	}

	[System.Serializable]
	public class ClickNumSetting
	{
		public int Min = 2;
		public int Square = 4;
		public int Cross = 8;
		public int SameColor = 12;
	}

	[System.Serializable]
	public class MusicSetting
	{
		public float Level;
		public float Speed = 1f;
		public float Pitch = 1f;
		public float IdleTime = 8f;
		public float PlayTime = 16f;
	}

	public BattleLogic.ClickNumSetting ClickNum { get { return this.clickNum; } }

	protected void Start()
	{
		this.aryPosX = new int[]{ 0, 1, 0, -1 };
		this.aryPosY = new int[]{ 1, 0, -1, 0 };
	}

	public int CheckBlock(int posX, int posY, int color, List<Index> removeList, List<Index> footPlantList, int[,] colorMaps)
	{
		// Recursive flood fill over orthogonal neighbours, bounded by the configured grid size
		// rather than the array size. footPlantList marks every visited cell, including cells of
		// another colour, so each cell is tested once per search. removeList gathers matches and
		// does not recount a cell already in it. For example, three connected colour-2 cells, with
		// neither list already holding them, return 3. An out-of-range or already visited start
		// returns 0.
		int totalNum = 0;
		int mapColums = Settings<GameSettings>.Instance.Columns;
		int mapRows = Settings<GameSettings>.Instance.Rows;
		if (posX < 0 || posY < 0 || posX >= mapColums || posY >= mapRows) {
			return totalNum;
		}
		Index chechedPos = new Index(posX, posY);
		if (footPlantList.Contains(chechedPos)) {
			return totalNum;
		}
		footPlantList.Add(chechedPos);
		if (colorMaps[posX, posY] != color) {
			return totalNum;
		}
		if (!removeList.Contains(chechedPos)) {
			removeList.Add(chechedPos);
			totalNum++;
		}
		for (int i = 0; i < 4; i++) {
			totalNum += CheckBlock (posX + aryPosX[i], posY + aryPosY[i], color, removeList, footPlantList, colorMaps);
		}
		return totalNum;
	}

	public int GetTheMostNumberOfColor(int[,] colorMaps)
	{
		// Only codes 0 to 3 are counted. On a tie, IndexOf returns the lowest colour index, and a
		// grid with no plain colours returns 0.
		List<int> colors = new List<int> { 0, 0, 0, 0 };
		int mapColums = colorMaps.GetLength(0);
		int mapRows = colorMaps.GetLength(1);
		for (int col = 0; col < mapColums; col++) {
			for (int row = 0; row < mapRows; row++) {
				int color = colorMaps[col, row];
				if (0 > color || 3 < color) {
					continue;
				}
				colors[color] = colors[color] + 1;
			}
		}
		int number = colors.OrderByDescending(c => c).First();
		return colors.IndexOf(number);
	}

	public bool IsNoMoreMove(int[,] colorMaps)
	{
		int mapColums = Settings<GameSettings>.Instance.Columns;
		int mapRows = Settings<GameSettings>.Instance.Rows;
		for (int col = 0; col < mapColums; col++) {
			for (int row = 0; row < mapRows; row++) {
				int now = colorMaps[col, row];
				// A special block, or any cell with a same-colour neighbour, means a move remains.
				// The method returns true only when every cell fails both tests.
				if (now > 3 && now != (int)BLOCK_DEFINE.BARRIER) {
					return false;
				}
				if (!CheckSquare(col, row, colorMaps)) {
					return false;
				}
			}
		}
		return true;
	}

	public Index GetRandomIndex(int[,] colorMaps)
	{
		int mapColums = Settings<GameSettings>.Instance.Columns;
		int mapRows = Settings<GameSettings>.Instance.Rows;
		List<Index> indexs = new List<Index>();
		for (int col = 0; col < mapColums; col++) {
			for (int row = 0; row < mapRows; row++) {
				// Candidates are special blocks other than the barrier (7) or cells that already
				// have a same-colour neighbour. An empty list is passed straight to Pick.
				if (colorMaps[col, row] > 3 && colorMaps[col, row] != (int)BLOCK_DEFINE.BARRIER) {
					indexs.Add(new Index(col, row));
				} else if (!CheckSquare(col, row, colorMaps)) {
					indexs.Add(new Index(col, row));
				}
			}
		}
		return indexs.Pick();
	}

	private bool CheckSquare(int column, int row, int[,] colorMaps)
	{
		// Returns true when no in-grid orthogonal neighbour shares this cell's colour, so false
		// means a pair exists. Barriers never count as a pair.
		int mapColums = Settings<GameSettings>.Instance.Columns;
		int mapRows = Settings<GameSettings>.Instance.Rows;
		int currentColor = colorMaps[column, row];
		int tmpCol = column;
		int tmpRow = row;
		for (int i = 0; i < 4; i++) {
			tmpCol = column + this.aryPosX[i];
			tmpRow = row + this.aryPosY[i];
			if (tmpCol < 0 || tmpRow < 0 || tmpCol >= mapColums || tmpRow >= mapRows) {
				continue; 
			}
			if ((currentColor == colorMaps[tmpCol, tmpRow]) && currentColor != (int)BLOCK_DEFINE.BARRIER) {
				return false;
			}
		}
		return true;
	}

	public int CountDamage(int blockNum, int combo)
	{
		return this.CountFormula(blockNum, combo);
	}

	public float CountComboRate(int combo)
	{
		float rate = 1;
		// The rate comes from the last matching entry in list order, which is the highest
		// threshold reached when the entries are sorted by ascending Combo. For example, with {3:
		// 1.5, 5: 2}, combo 4 gives 1.5, and a combo below every threshold gives 1.
		foreach (ComboAttackSetting setting in this.comboAttackSettings) {
			if (combo >= setting.Combo) {
				rate = setting.Rate;
			}
		}
		return rate;
	}

	public MusicSetting GetMusicSetting(int level)
	{
		// Needs an exact level match and returns null when no entry has that level.
		return this.musicSettings.Where(m => m.Level == level).FirstOrDefault();
	}

	public bool IsLastLevel(int level)
	{
		// Compares against the last list entry, so the list must end with the highest level.
		return (this.musicSettings.Last().Level == level);
	}

	public float GetMusicTempo(bool isPlaying)
	{
		return isPlaying ? this.playTempo : this.idleTempo;
	}

	private int CountFormula(int blockNum, int combo)
	{
		// The product is truncated. For example, rate 1.5 × 5 blocks = 7.5, which gives 7.
		return (int)(this.CountComboRate(combo) * blockNum);
	}

	private Index GetBlockPos(GameObject blockObj)
	{
		string name = blockObj.transform.GetChild(1).name;
		string[] tmpInt = name.Split('_');
		Index pos = new Index(int.Parse(tmpInt[0]), int.Parse(tmpInt[1]));
		return pos;
	}
}
