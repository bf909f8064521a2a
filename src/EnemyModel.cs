/*
 * Base for enemies, combining fixed stats from EnemySettings with sprites and positions from the
 * prefab that subclasses find through GetModelObject(id). Two mutable counters track current
 * health and rounds left in a fight. They start at 0 until Reset, ResetHealth or ResetRounds
 * copies in the configured Health and Rounds.
 */
using UnityEngine;

public abstract class EnemyModel: UnitModel
{
	/// <summary>
	/// Health remaining in the current fight; kept at 0 or above by the CurrentHealth setter.
	/// </summary>
	protected long currentHealth;
	protected long leftRounds;

	public abstract EnemyModelObject GetModelObject();
	public abstract EnemyModelObject GetModelObject(uint id);

	public EnemyModel(uint id): base(id)
	{
	}

	public string Name {
		get {
			return Settings<LocaleSettings>.Instance.GetEnemyName(id);
		}
	}

	public int Health {
		get {
			return (int)Settings<EnemySettings>.Instance.Health(id);
		}
	}

	public int Rounds {
		get {
			return (int)Settings<EnemySettings>.Instance.Rounds(id);
		}
	}

	public int PlanetColorCount {
		get {
			return (int)Settings<EnemySettings>.Instance.PlanetColorCount(id);
		}
	}

	public int CurrentHealth {
		get {
			return (int)currentHealth;
		}
		set {
			// Clamps at 0, so overkill damage leaves exactly 0 health.
			currentHealth = System.Math.Max(value, 0);
		}
	}

	public float HealthPercent {
		get {
			// 100f comes first, so the division is floating point; for example, 250 of 1000 gives
			// 25.
			return 100f * CurrentHealth / Health;
		}
	}

	public int LeftRounds {
		get {
			return (int)leftRounds;
		}
		set {
			leftRounds = value;
		}
	}

	public int BarrierPermille {
		get {
			return (int)Settings<EnemySettings>.Instance.BarrierPermille(id);
		}
	}

	public int LighteningPermille {
		get {
			return (int)Settings<EnemySettings>.Instance.LighteningPermille(id);
		}
	}

	public int AttackPower {
		get {
			// The configured attack value is scaled by 1000.
			return Settings<EnemySettings>.Instance.AttackPower(id) * 1000;
		}
	}

	public float TimeDecrease {
		get {
			return Settings<EnemySettings>.Instance.TimeDecrease(id);
		}
	}

	public int LighteningBonus {
		get {
			return Settings<EnemySettings>.Instance.LighteningBonus(id);
		}
	}

	/// <summary>
	/// This and the sprite properties below call GetModelObject(id) on every access and need it to
	/// return a non-null prefab.
	/// </summary>
	public Vector3 FarPosition {
		get {
			return GetModelObject(id).FarPosition;
		}
	}

	public Vector3 NearPosition {
		get {
			return GetModelObject(id).NearPosition;
		}
	}

	public Sprite ForegroundSprite {
		get {
			return GetModelObject(id).ForegroundSprite;
		}
	}

	public Sprite BackgroundSprite {
		get {
			return GetModelObject(id).BackgroundSprite;
		}
	}

	public Sprite FlySprite {
		get {
			return GetModelObject(id).FlySprite;
		}
	}

	public void Reset()
	{
		ResetHealth();
		ResetRounds();
	}

	public void ResetHealth()
	{
		currentHealth = Health;
	}

	public void ResetRounds()
	{
		leftRounds = Rounds;
	}
}
