/*
 * Tracks boss stages across all SpinnyGunMode instances. It records whether each boss was beaten,
 * using PlayerPrefs keys prefixed per boss id. It also holds each boss's difficulty, which is the
 * minStage of its pool, or 100 for secret bosses. Rarity and XP come from the serialized rarity
 * properties. Guns are unlocked in sequence by killing bosses, with the current index kept in
 * PlayerPrefs. The difficulty dictionary and the secret-stage list are static, rebuilt by
 * GetListBossesAfterAnalyseBeaten, which GetDifficultyFromBoss runs lazily. SetBossAsFought writes
 * the beaten flag and raises onBossUnloked with fresh data.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using System.Collections.Generic;
using System.Linq;

public class BossManager : SingletonMB<BossManager>
{

    /// <summary>
    /// The boss id is appended to this prefix to form the beaten flag key.
    /// </summary>
    private const string _keyBossFoughtPlayerPref = "BOSS_FOUGHT_";
    public delegate void OnBossUnloked(BossStageDatas boss);
    public static event OnBossUnloked onBossUnloked;
    [SerializeField]
    private BossGun[] _gunsToUnlock;
    [SerializeField]
    private BossRarityProperties[] _rarityProperties;
    private const string BOSS_GUN_INDEX = "BOSS_GUN";
    /// <summary>
    /// Null until the first analysis. It maps a boss id to its difficulty.
    /// </summary>
    static Dictionary<string, uint> _dictionnaryBossToDifficulty = null;
    /// <summary>
    /// Filled only by analysis, so DEBUG_SetAllBossesAsBeaten and GetBossSecretStageFromBoss see no
    /// secret bosses before it runs.
    /// </summary>
    static List<BossSecretStage> bossSecretStages = new List<BossSecretStage>();

    /// <summary>
    /// Returns the difficulty of the first entry with this rarity, or -1 if there is no match or no
    /// entries.
    /// </summary>
    public int GetBossDifficultyLevel(SkinRarity rarity)
    {
        if (_rarityProperties == null || _rarityProperties.Length == 0)
        {
            return -1;
        }
        foreach (BossRarityProperties rarityProperty in _rarityProperties)
        {
            if (rarityProperty.rarity == rarity)
            {
                return rarityProperty.difficultyLevel;
            }
        }
        return -1;
    }

    /// <summary>
    /// Falls back to Common when no entry has this exact difficulty.
    /// </summary>
    public SkinRarity GetRarityFromDifficulty(uint difficulty)
    {
        if (_rarityProperties == null || _rarityProperties.Length == 0)
        {
            return SkinRarity.Common;
        }
        foreach (BossRarityProperties rarityProperty in _rarityProperties)
        {
            if (rarityProperty.difficultyLevel == difficulty)
            {
                return rarityProperty.rarity;
            }
        }
        return SkinRarity.Common;
    }

    /// <summary>
    /// Returns 0 XP when the rarity has no entry.
    /// </summary>
    public int GetXpReward(SkinRarity bossRarity)
    {
        if (_rarityProperties == null || _rarityProperties.Length == 0)
        {
            return 0;
        }
        foreach (BossRarityProperties rarityProperty in _rarityProperties)
        {
            if (rarityProperty.rarity == bossRarity)
            {
                return rarityProperty.xpReward;
            }
        }
        return 0;
    }

    /// <summary>
    /// Scans the entries from last to first and returns the first whose difficultyLevel is not
    /// above the boss's difficulty. With levels 0, 10 and 20, a boss at 15 fails 20, matches 10 and
    /// gets that entry's rarity. This only picks the highest threshold when the entries are sorted
    /// by ascending difficulty.
    /// </summary>
    public SkinRarity GetBossRarity(string bossId)
    {
        var difficultyLvl = GetDifficultyFromBoss(bossId);
        for (var i = _rarityProperties.Length - 1; i >= 0; i--)
        {
            if (difficultyLvl >= _rarityProperties[i].difficultyLevel) return _rarityProperties[i].rarity;
        }
        return SkinRarity.Common;
    }

    /// <summary>
    /// Returns -1 once every gun is unlocked, otherwise the kill count needed for the gun at the
    /// current index.
    /// </summary>
    public int currentBossCountToUnlock
    {
        get
        {
            if (HasUnlockedAllGuns())
            {
                return -1;
            }
            return _gunsToUnlock[currentBossGunIndex].bossCountToKill;
        }
    }

    /// <summary>
    /// The saved position in _gunsToUnlock, which is 0 when nothing is saved yet.
    /// </summary>
    public static int currentBossGunIndex
    {
        get
        {
            return PlayerPrefs.GetInt(BOSS_GUN_INDEX, 0);
        }
    }
    /// <summary>
    /// Beaten stores 1. Not beaten deletes the key, which GetIfBossHasBeenBeaten reads as false.
    /// Building the event data may trigger a full analysis through GetDifficultyFromBoss.
    /// </summary>
    public void SetBossAsFought(BossStage boss, bool beaten = true)
    {
        string prefKey = _keyBossFoughtPlayerPref + boss.id;
        if (beaten)
        {
            PlayerPrefs.SetInt(prefKey, 1);
        }
        else if (PlayerPrefs.HasKey(prefKey))
        {
            PlayerPrefs.DeleteKey(prefKey);
        }
        if (onBossUnloked != null)
        {
            BossStageDatas bossData = new BossStageDatas(boss, GetDifficultyFromBoss(boss.id), beaten, GetPrefabBossFromStage(boss));
            onBossUnloked(bossData);
        }
    }

    /// <summary>
    /// Takes the first target of the first non-empty side, checked in the order left, right, top,
    /// bottom. Returns null when every side is empty.
    /// </summary>
    public static GameObject GetPrefabBossFromStage(BossStage boss)
    {
        if (boss == null)
        {
            return null;
        }
        if (boss.leftTargets.Length > 0)
        {
            return boss.leftTargets[0].prefab.gameObject;
        }
        else if (boss.rightTargets.Length > 0)
        {
            return boss.rightTargets[0].prefab.gameObject;
        }
        else if (boss.topTargets.Length > 0)
        {
            return boss.topTargets[0].prefab.gameObject;
        }
        else if (boss.bottomTargets.Length > 0)
        {
            return boss.bottomTargets[0].prefab.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Builds the dictionary on first use. An unknown id logs an error and returns 0, which cannot
    /// be told apart from a real difficulty of 0.
    /// </summary>
    public uint GetDifficultyFromBoss(string bossID)
    {
        if (_dictionnaryBossToDifficulty == null)
        {
            GetListBossesAfterAnalyseBeaten();
        }
        if (_dictionnaryBossToDifficulty == null)
        {
            Debug.LogError("Null dico can't init");
        }
        else
        {
            if (_dictionnaryBossToDifficulty.ContainsKey(bossID))
            {
                return _dictionnaryBossToDifficulty[bossID];
            }
            Debug.LogError("Cant find " + bossID + " " + _dictionnaryBossToDifficulty.Count);
        }


        return 0;
    }
    public void DEBUG_SetAllBossesAsBeaten(bool beaten)
    {
        // Walks the same regular boss pools as the analysis and sets each boss stage found there.
        var modes = MainProcess.instance.GetAllModes<SpinnyGunMode>();
        foreach (SpinnyGunMode mode in modes)
        {
            StagePool[] pools = mode.GetBossPools();
            foreach (StagePool pool in pools)
            {
                foreach (Stage stage in pool.stages)
                {
                    BossStage castedStage = stage as BossStage;
                    if (castedStage != null)
                    {
                        SetBossAsFought(castedStage, beaten);
                    }
                }
            }
        }

        foreach (var stage in bossSecretStages)
        {
            if (stage != null)
            {
                SetBossAsFought(stage, beaten);
            }
        }
    }

    /// <summary>
    /// Records the first difficulty seen for an id. A duplicate id logs an error and keeps the
    /// stored value, but the returned data still carries this call's minStage.
    /// </summary>
    private BossStageDatas AnalyseBoss(BossStage castedStage, uint minStage)
    {
        string id = castedStage.id;

        var beaten = GetIfBossHasBeenBeaten(id);
        if (_dictionnaryBossToDifficulty.ContainsKey(id))
        {
            Debug.LogError("Two bosses " + id);
        }
        else
        {
            _dictionnaryBossToDifficulty.Add(id, minStage);
        }
        return new BossStageDatas(castedStage, minStage, beaten, GetPrefabBossFromStage(castedStage));
    }

    public bool GetIfBossHasBeenBeaten(string bossId)
    {
        bool beaten = false;
        // True only when the key exists and holds a value above 0.
        if (PlayerPrefs.HasKey(_keyBossFoughtPlayerPref + bossId) && PlayerPrefs.GetInt(_keyBossFoughtPlayerPref + bossId) > 0)
        {
            beaten = true;
        }
        else
        {
            beaten = false;
        }
        return beaten;
    }

    /// <summary>
    /// Replaces both static collections on every call, so earlier entries are discarded rather than
    /// merged.
    /// </summary>
    public List<BossStageDatas> GetListBossesAfterAnalyseBeaten()
    {

        List<BossStageDatas> bosses = new List<BossStageDatas>();
        List<SpinnyGunMode> modes = MainProcess.instance.GetAllModes<SpinnyGunMode>();

        // Created before the loops because AnalyseBoss writes into it.
        _dictionnaryBossToDifficulty = new Dictionary<string, uint>();
        bossSecretStages = new List<BossSecretStage>();

        foreach (SpinnyGunMode mode in modes)
        {
            StagePool[] pools = mode.GetBossPools();
            foreach (StagePool pool in pools)
            {
                foreach (Stage stage in pool.stages)
                {
                    BossStage castedStage = stage as BossStage;
                    if (castedStage != null)
                    {
                        bosses.Add(AnalyseBoss(castedStage, pool.minStage));
                    }
                }
            }
			// The secret stage list keeps null entries, while the loop below skips them when
			// building data.
			bossSecretStages.AddRange(mode.GetSecretBossPools());
            foreach (var stageSecret in mode.GetSecretBossPools())
            {
                if (stageSecret != null)
                {
                    // Secret bosses get a fixed difficulty of 100 instead of a pool minStage.
                    bosses.Add(AnalyseBoss(stageSecret, 100));
                }
			}
        }
        return bosses;
    }

    /// <summary>
    /// Linear search by id. It logs an error and returns null when no stage matches.
    /// </summary>
    public BossSecretStage GetBossSecretStageFromBoss(string bossId)
    {
        foreach (var stage in bossSecretStages)
        {
			if (stage.id == bossId)
			{
                return stage;
			}
		}
        Debug.LogError("Cant find "+ bossId);
		return null;
	}

    /// <summary>
    /// Returns null once the index has passed the last gun.
    /// </summary>
    public SGSkinData GetCurrentUnlockableGun()
    {
        int index = currentBossGunIndex;
        if (index >= _gunsToUnlock.Length)
        {
            return null;
        }
        return _gunsToUnlock[index].gun;
    }

    /// <summary>
    /// Unlocks and selects the current gun, then advances the saved index by one and saves
    /// PlayerPrefs at once.
    /// </summary>
    public void UnlockCurrentGun()
    {
        SGSkinData gunToUnlock = GetCurrentUnlockableGun();
        SkinManager.instance.UnlockSkin(gunToUnlock);
        SkinManager.instance.SetSelectedSkin(gunToUnlock);
        int nextGunIndex = currentBossGunIndex + 1;
        PlayerPrefs.SetInt(BOSS_GUN_INDEX, nextGunIndex);
        PlayerPrefs.Save();
    }

    public bool HasUnlockedAllGuns()
    {
        // True only when the index equals the array length exactly.
        return currentBossGunIndex == _gunsToUnlock.Length;
    }

    /// <summary>
    /// Returns kills counted toward the current gun by subtracting the kills needed for every gun
    /// already unlocked. For example, with counts 3, 5, 8 at index 2 and 10 kills, 10 - 8 = 2.
    /// Returns -1 once all guns are unlocked.
    /// </summary>
    public int ComputeCurrentProgression(int killedBossesCount)
    {
        if (HasUnlockedAllGuns())
        {
            return -1;
        }
        int totalPreviousBossCount = 0;
        for (int i = 0; i < currentBossGunIndex; i++)
        {
            totalPreviousBossCount += _gunsToUnlock[i].bossCountToKill;
        }

        return killedBossesCount - totalPreviousBossCount;
    }
}
