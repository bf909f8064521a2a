/*
 * Runs simulated playthroughs of the battle with no player input and saves their statistics. Start
 * loads enemy models from EnemySettings and then calls TestPlay numTest times. Each play resets
 * the battle at stage 1 and calls TestRound until the player is defeated. A round rolls a random
 * combo and four unit damages, passes them through BattleLogic and BattleManager, and adds
 * follow-up attacks from CalculateCrossAttackTime, which writes into the attackRecord field that
 * TestRound has just created. The per-play Records are serialized with JsonUtility and written to
 * Test.json.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using Elnedor.Unity.Utilities;
using System.IO;

public class BigDataTest : MonoBehaviour {
    [SerializeField] private int numTest = 1;
    [SerializeField] private int MinCombo = 10;
    [SerializeField] private int MaxCombo = 50;

    /// <summary>
    /// Taken from this same GameObject in Start; TestRound calls CountDamage on it for every unit.
    /// </summary>
    private BattleLogic battleLogic;
    /// <summary>
    /// Holds the record of the current round so that CalculateCrossAttackTime can add score to it
    /// and overwrite its stage. It only holds meaningful data while TestRound is running.
    /// </summary>
    private AttackRecord attackRecord;


	// Use this for initialization
	void Start () {
        battleLogic = GetComponent<BattleLogic>();
        LoadEnemyModels();

        RecordList list = new RecordList();
        for (int i = 0; i < numTest; i++) {
            list.records.Add(TestPlay());
        }

        string json = JsonUtility.ToJson(list);
        // This is a relative path, so the file is written to the process working directory, and
        // File.WriteAllText overwrites any existing file.
        File.WriteAllText("Test.json", json);
	}

    void LoadEnemyModels() {
        Settings<EnemySettings>.Instance.EachEnemyEntity(delegate(EnemyModel model) {
            Manager<EnemyManager>.Instance.Load(model);
        });
    }

    Record TestPlay() {
        Record record = new Record();
        Manager<BattleManager>.Instance.ResetPlayerHealth();
        Manager<BattleManager>.Instance.SetStage(1);
        Manager<BattleManager>.Instance.StartBattle();
        EnemyModel enemy = Manager<BattleManager>.Instance.Enemy;
        enemy.ResetHealth();
        List<AttackRecord> recordList = new List<AttackRecord>();
        // Rounds repeat until the player is defeated. Each round takes part of the player's health
        // at its end.
        while (!Manager<BattleManager>.Instance.IsPlayerDefeated()) {
            recordList.Add(TestRound());
        }

        int maxCombo = 0;
        int totalCombo = 0;
        uint stage = 0;
        foreach (var attackRecord in recordList) {
            record.score += attackRecord.score;
            record.time += attackRecord.time;
            totalCombo += attackRecord.combo;
            // After the loop, this holds the stage of the last round.
            stage = attackRecord.stage;
            if (attackRecord.combo > maxCombo) {
                maxCombo = attackRecord.combo;
            }
        }
        // If no round ran, Count is zero and both averages become NaN, because both divisions are
        // done in float.
        record.avgTime = record.time / recordList.Count;
        record.avgCombo = (float) totalCombo / recordList.Count;
        record.maxCombo = maxCombo;
        record.stage = stage;
        Manager<BattleManager>.Instance.Reset();
        return record;
    }

    AttackRecord TestRound() {
        attackRecord = new AttackRecord();

        // One combo count is rolled per round and shared by all four units.
        int combo = RandomHelper.Number(MinCombo, MaxCombo);
        List<int> unitDamages = new List<int>();
        // Each of the four units sums one RandomHelper.Number(2, 12) roll per combo step, so a
        // combo of 10 gives 10 rolls per unit.
        for (int i = 0; i < 4; i ++ ) {
            int unitDamage = 0;
            for (int j = 0; j < combo; j++) {
                unitDamage += RandomHelper.Number(2, 12);
            }
            unitDamages.Add(unitDamage);
        }

        // Reset once per round, before the four UpdateSkippingTable calls below add to it.
        Manager<BattleManager>.Instance.ClearSkippingTable();
        attackRecord.stage = Manager<BattleManager>.Instance.Stage.Id;
        attackRecord.time = 0.3f;        // Hyperspace

        attackRecord.time += CalculateComboTime(combo);
        foreach (int unitDamage in unitDamages) {
            int damage = battleLogic.CountDamage(unitDamage, combo);
            // The cast makes this a float division, so the weight grows with enemy Id: Id 3 gives
            // 1 + 0.6 = 1.6, and the score then truncates damage * 1.6.
            float factor = 1f + (float)Manager<BattleManager>.Instance.Enemy.Id / 5;
            attackRecord.score += (int)(damage * factor);
            attackRecord.damage += damage;
            Manager<BattleManager>.Instance.UpdateSkippingTable(damage);

            attackRecord.time += 0.75f; 
            attackRecord.time += CalculateCrossAttackTime();
        }
        // Uses the player's current health, so each round takes a share of what is left rather
        // than a share of the starting health.
        float playerDamage = Manager<BattleManager>.Instance.Health / Manager<BattleManager>.Instance.Enemy.Rounds;
        Manager<BattleManager>.Instance.ChangePlayerHealth(-playerDamage);
        attackRecord.time += 0.5f;

        attackRecord.combo = combo;
        return attackRecord;
    }

    /// <summary>
    /// Returns combo as a float, adding one time unit per combo step; for example, a combo of 25
    /// returns 25.
    /// </summary>
    float CalculateComboTime(int combo) {
        float t = 0;
        for (int j = 0; j < combo; j++) {
            t += 1;
        }
        return t;
    }

    /// <summary>
    /// Collects the stages BattleManager reports as attacking and keeps those whose enemy
    /// EnemyManager finds. It then treats each kept stage as a follow-up attack: it adds score and
    /// moves the battle to that stage. It returns 0 when no stage is kept.
    /// </summary>
    float CalculateCrossAttackTime() {
        var attacks = new Dictionary<uint, long>();
        Manager<BattleManager>.Instance.EachAttackingStage(delegate(uint id, long remaining) {
            var enemy = Manager<EnemyManager>.Instance.Get(Settings<StageSettings>.Instance.EnemyId(id));
            if (enemy != null) {
                // Dictionary.Add throws if the same stage is given twice.
                attacks.Add(id, remaining);
            }
        });
        // Copied, so cleared as the battle clears them: the next attack gives only its own stages.
        Manager<BattleManager>.Instance.ClearAttackingStages();
        if (!attacks.Any()) {
            return 0;
        }

        float t = 0;
        // (1f / interval) * interval evaluates to 1 up to float rounding, so each attack adds
        // about one to t whatever max is; two attacks give about 2.
        var max = 1.2f + attacks.Count * 0.1f;
        int attackCount = 0;
        foreach (var attack in attacks) {
            var interval = max - attackCount * 0.05f;
            t += 1f / interval * interval;

            var enemy = Manager<BattleManager>.Instance.Enemy;
            // Uses the current enemy before SetStage switches stage. Because the result is added
            // to an int score, this is integer arithmetic: LeftRounds 3, Health 100 and Rounds 4
            // give 2 * 100 / 4 = 50.
            var enemyDamage = (enemy.LeftRounds - 1) * enemy.Health / enemy.Rounds;
            attackRecord.score += enemyDamage;
            Manager<BattleManager>.Instance.SetStage(attack.Key);
        }
        // The round's stage becomes the stage of the last collected attack.
        attackRecord.stage = attacks.Last().Key;
        return t;
    }

    /// <summary>
    /// Marked Serializable with public fields so that JsonUtility writes the records list into the
    /// JSON.
    /// </summary>
    [Serializable]
    class RecordList {
        public List<Record> records = new List<Record>();
    }

    /// <summary>
    /// One playthrough: totals and averages taken over all of its rounds.
    /// </summary>
    [Serializable]
    class Record {
        public uint stage;
        public int maxCombo;
        public float avgCombo;
        public int score;
        public float time;
        public float avgTime;
    }

    /// <summary>
    /// One round: the combo, the raw damage, the weighted score, the simulated time and the stage
    /// it ended on.
    /// </summary>
    [Serializable]
    class AttackRecord {
        public int combo;
        public int damage;
        public int score;
        public float time;
        public uint stage;
    }
}
