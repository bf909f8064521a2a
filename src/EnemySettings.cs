// Game class missing from the source, written from its callers: the table of the enemies.

using System;
using UnityEngine;

/// <summary>
/// The enemies: two monsters and the final boss, each standing on the stages that name it (see
/// <see cref="StageSettings"/>).
/// </summary>
public class EnemySettings : ScriptableObject {

	/// <summary>
	/// Called once for each enemy, in table order.
	/// </summary>
	public delegate void EnemyEntityIterator(EnemyModel model);

	/// <summary>
	/// One enemy. Permilles are chances in thousandths for each new planet; the attack power
	/// counts in thousands of health points (the player has 1000, so 1 is a full health bar).
	/// </summary>
	[Serializable]
	protected class EnemyEntity {
		public uint id;
		public bool boss;
		public bool finalBoss;
		public uint health;
		public uint rounds;
		public uint planetColorCount;
		public uint barrierPermille;
		public uint lighteningPermille;
		public int attackPower;
		public float timeDecrease;
		public int lighteningBonus;
		public string modelPrefabFilename;
	}

	[SerializeField]
	protected EnemyEntity[] enemies = new EnemyEntity[] {
		new EnemyEntity {
			id = 1, boss = false, finalBoss = false, health = 30, rounds = 5, planetColorCount = 3,
			barrierPermille = 0, lighteningPermille = 50, attackPower = 1, timeDecrease = 100f,
			lighteningBonus = 1, modelPrefabFilename = "Monster01",
		},
		new EnemyEntity {
			id = 2, boss = false, finalBoss = false, health = 60, rounds = 5, planetColorCount = 4,
			barrierPermille = 50, lighteningPermille = 50, attackPower = 1, timeDecrease = 100f,
			lighteningBonus = 2, modelPrefabFilename = "Monster02",
		},
		new EnemyEntity {
			id = 3, boss = true, finalBoss = true, health = 120, rounds = 8, planetColorCount = 4,
			barrierPermille = 100, lighteningPermille = 80, attackPower = 1, timeDecrease = 150f,
			lighteningBonus = 5, modelPrefabFilename = "En001",
		},
	};

	/// <summary>
	/// Whether the enemy is the last boss of the game.
	/// </summary>
	public bool IsFinalBoss(uint id) {
		return Find(id).finalBoss;
	}

	/// <summary>
	/// Full health of the enemy.
	/// </summary>
	public uint Health(uint id) {
		return Find(id).health;
	}

	/// <summary>
	/// Rounds the enemy gives the player.
	/// </summary>
	public uint Rounds(uint id) {
		return Find(id).rounds;
	}

	/// <summary>
	/// How many planet colours the board uses against this enemy.
	/// </summary>
	public uint PlanetColorCount(uint id) {
		return Find(id).planetColorCount;
	}

	/// <summary>
	/// Chance in thousandths that a new planet is a barrier.
	/// </summary>
	public uint BarrierPermille(uint id) {
		return Find(id).barrierPermille;
	}

	/// <summary>
	/// Chance in thousandths that a new planet carries a bolt.
	/// </summary>
	public uint LighteningPermille(uint id) {
		return Find(id).lighteningPermille;
	}

	/// <summary>
	/// Damage of one attack, in thousands of health points.
	/// </summary>
	public int AttackPower(uint id) {
		return Find(id).attackPower;
	}

	/// <summary>
	/// Time taken from the countdown by a missed tap.
	/// </summary>
	public float TimeDecrease(uint id) {
		return Find(id).timeDecrease;
	}

	/// <summary>
	/// Bolts thrown out when the enemy is beaten.
	/// </summary>
	public int LighteningBonus(uint id) {
		return Find(id).lighteningBonus;
	}

	/// <summary>
	/// File name of the enemy's prefab, under Prefabs/Enemies for a boss and Prefabs/Monsters
	/// otherwise.
	/// </summary>
	public string ModelPrefabFilename(uint id) {
		return Find(id).modelPrefabFilename;
	}

	/// <summary>
	/// Calls the iterator with a new model of each enemy (a boss or a monster), in table order.
	/// </summary>
	public void EachEnemyEntity(EnemyEntityIterator iterator) {
		foreach (var enemy in enemies) {
			if (enemy.boss) {
				iterator(new BossModel(enemy.id));
			} else {
				iterator(new MonsterModel(enemy.id));
			}
		}
	}

	protected EnemyEntity Find(uint id) {
		foreach (var enemy in enemies) {
			if (enemy.id == id) {
				return enemy;
			}
		}
		return null;
	}

}
