using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Static facade over one lazily created instance that holds three containers. Each container is
/// saved as one JSON line under Application.persistentDataPath. Lookups are linear searches over
/// arrays.
/// </summary>
public class SaveGame
{
  /// <summary>
  /// Paths start with a slash because they are appended straight to persistentDataPath. The same
  /// strings serve as PlayerPrefs2 keys.
  /// </summary>
  private static readonly string targetsDataPath = "/targets.data";
  private static readonly string sessionsDataPath = "/sessions.data";
  private static readonly string achievementsDataPath = "/achievements.data";

  private static SaveGame _instance;
  private LevelSessionDataContainer sessionData;
  private FindableDataContainer findableData;
  private AchievementDataContainer achievementData;
  private bool readFailed;

  private static SaveGame instance
  {
    get
    {
      if (_instance == null)
      {
        // _instance is assigned before LoadAllData so that calls back through instance during
        // loading (ClearAllData, SaveAllData) reach this object rather than building another.
        _instance = new SaveGame();
        _instance.LoadAllData();
      }

      return _instance;
    }
    set
    {
      _instance = value;
    }
  }

  public static string GetLevelSessionDataAsString(string levelName)
  {
    LevelSessionData data = instance.sessionData.GetData(levelName);
    if (data != null)
    {
      return JsonUtility.ToJson(data, true);
    }

    return string.Empty;
  }

  /// <summary>
  /// Writes targets and sessions only. Achievements are written separately by SaveAchievementData.
  /// </summary>
  public static void SaveAllData()
  {
    instance.Save(instance.findableData, targetsDataPath);
    instance.Save(instance.sessionData, sessionsDataPath);
  }

  public static void SaveAchievementData()
  {
    instance.Save(instance.achievementData, achievementsDataPath);
  }

  private void LoadAllData()
  {
    // In event mode, loading discards stored progress and writes empty targets and sessions,
    // without reading anything from disk.
    if (Sett.ings && Sett.ings.eventMode)
    {
      ClearAllData(true);
      return;
    }

    // Any container that could not be loaded is replaced by an empty one, and the files are
    // rewritten, unless a file could not be read (see Save).
    bool needsSave = false;

    // load all targets
    findableData = Load<FindableDataContainer>(targetsDataPath) as FindableDataContainer;
    if (findableData == null)
    {
      findableData = new FindableDataContainer();
      needsSave = true;
    }

    // load all level sessions
    sessionData = Load<LevelSessionDataContainer>(sessionsDataPath) as LevelSessionDataContainer;
    if (sessionData == null)
    {
      sessionData = new LevelSessionDataContainer();
      needsSave = true;
    }

    //load which achievements are waiting to be unlocked
    achievementData = Load<AchievementDataContainer>(achievementsDataPath) as AchievementDataContainer;
    if (achievementData == null)
    {
      achievementData = new AchievementDataContainer();
      needsSave = true;
    }

    // save if necessary
    if (needsSave)
    {
      SaveAllData();
    }
  }

  public static void ClearAllData(bool saveImmediately = false)
  {
    instance.findableData = new FindableDataContainer();
    instance.sessionData = new LevelSessionDataContainer();
    instance.sessionData.lastResetTimeUtc = DateTimeOffset.UtcNow;
    instance.achievementData = new AchievementDataContainer();

    if (saveImmediately)
      SaveAllData();
  }

  /// <summary>
  /// Compact ToJson output has no line breaks, which Load relies on because it reads only the first
  /// line. Write errors are logged and the in-memory data is kept. Once a save file could not be
  /// read, nothing is written, so the progress in it is not replaced.
  /// </summary>
  private void Save<T>(T data, string relativePath)
  {
    if (readFailed)
      return;

    string json = JsonUtility.ToJson(data);

    try
    {
      StreamWriter sw = File.CreateText(Application.persistentDataPath + relativePath);
      sw.WriteLine(json);
      sw.Close();
    }
    catch (Exception e)
    {
      Debug.LogError(e.ToString());
    }
  }

  /// <summary>
  /// Sources are tried in this order: PlayerPrefs2 when forced and the key is present, then the
  /// file, then PlayerPrefs2 as a fallback. Returns null when no source exists, and callers cast
  /// the result with as.
  /// </summary>
  private object Load<T>(string relativePath, bool forceLoadFromPlayerPrefs = false)
  {
    string json = "";
    object data = null;

    if (forceLoadFromPlayerPrefs && PlayerPrefs2.HasKey(relativePath))
    {
      json = PlayerPrefs2.GetString(relativePath, "");
    }
    else if (File.Exists(Application.persistentDataPath + relativePath))
    {
      try
      {
        StreamReader sr = File.OpenText(Application.persistentDataPath + relativePath);
        // Only the first line is read, since Save writes the whole JSON on one line.
        json = sr.ReadLine();
        sr.Close();
      }
      catch (Exception e)
      {
        readFailed = true;
        Debug.LogError(e.ToString());
      }
    }
    else if (PlayerPrefs2.HasKey(relativePath))
    {
      json = PlayerPrefs2.GetString(relativePath, "");
    }
    else
    {
      return data;
    }

    try
    {
      data = JsonUtility.FromJson<T>(json);
    }
    catch (Exception e)
    {
      Debug.LogError(e.ToString());
    }

    return data;
  }

  #region FindableData
  /// <summary>
  /// An entry is keyed by level (scene name) and object name. The set is not part of the key.
  /// </summary>
  [Serializable]
  public class FindableData
  {
    public string level = "undefined";
    public string setString = "One";
    public string name = "undefined";
    public bool found = false;

    public Findable.Set set
    {
      get
      {
        // Throws ArgumentException if setString is not a member name of Findable.Set.
        return (Findable.Set)System.Enum.Parse(typeof(Findable.Set), setString);
      }
      set
      {
        setString = value.ToString();
      }
    }

    public FindableData()
    {
    }

    public FindableData(Findable findable)
    {
      level = findable.gameObject.scene.name;
      set = findable.targetSet;
      name = findable.name;
      found = false;
    }
  }

  [Serializable]
  public class FindableDataContainer
  {
    public FindableData[] findableData = new FindableData[0];

    /// <summary>
    /// No duplicate check here. The static AddFindableData does that before calling.
    /// </summary>
    public void AddFindableData(FindableData fd)
    {
      FindableData[] newFindableData = new FindableData[findableData.Length + 1];
      for (int n = 0; n < findableData.Length; n++)
      {
        newFindableData[n] = findableData[n];
      }

      newFindableData[newFindableData.Length - 1] = fd;
      findableData = newFindableData;
    }

    /// <summary>
    /// Returns the matching entry, or null when none exists.
    /// </summary>
    public FindableData HasFindableData(string level, string name)
    {
      for (int n = 0; n < findableData.Length; n++)
      {
        if (findableData[n].level == level && findableData[n].name == name)
        {
          return findableData[n];
        }
      }

      return null;
    }

    public FindableData GetData(Findable findable)
    {
      for (int n = 0; n < findableData.Length; n++)
      {
        if (findableData[n].level == findable.gameObject.scene.name && findableData[n].name == findable.name)
        {
          return findableData[n];
        }
      }

      return null;
    }
  }

  public static bool HasFindableData(Findable findable)
  {
    if (instance.findableData.GetData(findable) != null)
      return true;
    return false;
  }

  public static void AddFindableData(Findable findable)
  {
    if (instance.findableData.GetData(findable) != null)
    {
      Debug.LogWarning("Tried adding findable data while there is already an entry of this findable in the data!");
      return;
    }

    instance.findableData.AddFindableData(new FindableData(findable));
  }

  /// <summary>
  /// Throws if the findable has no entry yet, so AddFindableData must run first.
  /// </summary>
  public static void SetFindableFound(Findable findable, bool found)
  {
    instance.findableData.GetData(findable).found = found;
  }

  /// <summary>
  /// Throws when no entry exists, like SetFindableFound.
  /// </summary>
  public static bool GetFindableFound(Findable findable)
  {
    return instance.findableData.GetData(findable).found;
  }

  public static int GetFindablesFoundCount(string levelName, Findable.Set set)
  {
    int result = 0;

    for (int n = 0; n < instance.findableData.findableData.Length; n++)
    {
      if (instance.findableData.findableData[n].level == levelName && instance.findableData.findableData[n].set == set && instance.findableData.findableData[n].found)
        result++;
    }

    return result;
  }

  public static int GetFindablesTotalCount(string levelName, Findable.Set set)
  {
    int result = 0;

    for (int n = 0; n < instance.findableData.findableData.Length; n++)
    {
      if (instance.findableData.findableData[n].level == levelName && instance.findableData.findableData[n].set == set)
        result++;
    }

    return result;
  }

  /// <summary>
  /// Checks whether the number of available findables within a scene match the number in the save data, purging
  /// saved data for targets that are no longer used within the game level.
  /// </summary>
  public static void VerifyFindables(string levelName)
  {
    // The loop below walks backwards so that RemoveAt(n) on the list copy hits the same entry as
    // index n of the array. Removing C at 2 and then A at 0 from [A,B,C] leaves [B]. Walking
    // forwards would shift the later indices.
    List<FindableData> list = null;
    bool needsSave = false;

    // find all data in save game for current level, that does not have a 
    // correspondign Findable in the scene. This means that the Findable of the level was 
    // moved to a different level or removed completely, so the save needs to be changed.
    for (int n = instance.findableData.findableData.Length - 1; n >= 0; --n)
    {
      if (instance.findableData.findableData[n].level != levelName)
        continue;

      if (!Findable.HasFindableById(instance.findableData.findableData[n].name))
      {
        if (list == null)
        {
          list = new List<FindableData>(instance.findableData.findableData);
        }

        Debug.Log("Removing saved data for old target: " + instance.findableData.findableData[n].name);
        list.RemoveAt(n);

        needsSave = true;
      }
    }

    // update current data to what we found to be valid
    if (list != null)
    {
      instance.findableData.findableData = list.ToArray();
    }

    // if the session data of this level indicates everything being found
    // make sure all session data items agree with that.
    if (HasLevelSessionData(levelName) && instance.sessionData.GetData(levelName).forceAllFound)
    {
      for (int n = 0; n < instance.findableData.findableData.Length; ++n)
      {
        if (instance.findableData.findableData[n].level != levelName || instance.findableData.findableData[n].found)
          continue;

        instance.findableData.findableData[n].found = true;
        needsSave = true;
      }
    }
    
    // finally, to support lowering the amount variable of the level manager,
    // check if any of the levels have enough found anyway, and correct
    // the session data to match if this is an old save.
    if(Findable.TargetsLeftForUnlock() <= 0)
    {
      // Applies to the current level and LevelManager.targetSet, not to levelName. Throws if that
      // level has no session entry.
      SetLevelEnoughFound(LevelManager.CurrentLevel(), true, LevelManager.targetSet);
    }

    // save if necessary
    if (needsSave)
    {
      SaveAllData();
    }
  }
  #endregion

  #region LevelSessionData
  [Serializable]
  public class LevelSessionData
  {
    public string level = "undefined";
    public bool unlocked = false;
    public bool visited = false;
    public bool challengeCompleted = false;
    /// <summary>
    /// These parallel arrays act as a set-to-bool map, since JsonUtility cannot serialize
    /// dictionaries. Index i of each array belongs together, and both arrays keep equal length.
    /// </summary>
    public string[] enoughFoundSetName = new string[0];
    public bool[] enoughFoundSetValue = new bool[0];
    /// <summary>
    /// Default is (0, 0, -10).
    /// </summary>
    public Vector3 cameraPosition = Vector3.back * 10f;
    public float cameraOrthographicSize = 0f;
    public float timeSpent = 0f;
    public bool forceAllFound = false;

    public LevelSessionData()
    {
    }

    public LevelSessionData(string level)
    {
      this.level = level;
    }

    public LevelSessionData(string level, Vector3 cameraPosition, float cameraOrthographicSize)
    {
      this.level = level;
      this.cameraPosition = cameraPosition;
      this.cameraOrthographicSize = cameraOrthographicSize;
    }

    public bool GetEnoughFound(Findable.Set set)
    {
      int index = Array.IndexOf(enoughFoundSetName, set.ToString());
      // A set with no entry reads as false.
      return index != -1 && enoughFoundSetValue[index];
    }

    public void SetEnoughFound(Findable.Set set, bool enoughFound)
    {
      int index = Array.IndexOf(enoughFoundSetName, set.ToString());

      // create entries of enoughFoundset if not already existing
      if (index == -1)
      {
        // Both arrays grow together to stay parallel. The new slot's value is set below.
        string[] newEnoughFoundSetName = new string[enoughFoundSetName.Length + 1];
        bool[] newEnoughFoundSetValue = new bool[enoughFoundSetValue.Length + 1];
        
        for (int n = 0; n < enoughFoundSetName.Length; n++)
        {
          newEnoughFoundSetName[n] = enoughFoundSetName[n];
          newEnoughFoundSetValue[n] = enoughFoundSetValue[n];
        }
        
        enoughFoundSetName = newEnoughFoundSetName;
        enoughFoundSetValue = newEnoughFoundSetValue;

        index = enoughFoundSetName.Length - 1;
        enoughFoundSetName[index] = set.ToString();
      }

      enoughFoundSetValue[index] = enoughFound;
    }
  }
  #endregion

  [Serializable]
  public class LevelSessionDataContainer
  {
    /// <summary>
    /// Initial values come from the active scene and the current target set at construction time.
    /// This includes the empty containers made during clears and merges.
    /// </summary>
    public string lastLevelName = SceneManager.GetActiveScene().name;
    public string lastLevelSet = LevelManager.targetSet.ToString();
    public LevelSessionData[] levelSessions = new LevelSessionData[0];
    /// <summary>
    /// Stored as file-time ticks because JsonUtility cannot store DateTimeOffset. A value of 0
    /// means never reset and loses every comparison in MergeSaveData.
    /// </summary>
    public long lastResetTime;

    public DateTimeOffset lastResetTimeUtc
    {
      get
      {
        return DateTimeOffset.FromFileTime(lastResetTime);
      }
      set
      {
        lastResetTime = value.ToFileTime();
      }
    }

    public void AddSessionData(LevelSessionData lsd)
    {
      LevelSessionData[] newSessionData = new LevelSessionData[levelSessions.Length + 1];
      for (int n = 0; n < levelSessions.Length; n++)
      {
        newSessionData[n] = levelSessions[n];
      }
      newSessionData[newSessionData.Length - 1] = lsd;
      levelSessions = newSessionData;
    }

    public LevelSessionData GetData(string levelName)
    {
      for (int n = 0; n < levelSessions.Length; n++)
      {
        if (levelSessions[n].level == levelName)
        {
          return levelSessions[n];
        }
      }
      return null;
    }
  }

  public static void SetLastLevel(string levelName)
  {
    instance.sessionData.lastLevelName = levelName;
  }

  public static string GetLastLevel()
  {
    return instance.sessionData.lastLevelName;
  }

  public static void SetLastTargetSet(Findable.Set set)
  {
    instance.sessionData.lastLevelSet = set.ToString();
  }

  public static Findable.Set GetLastTargetSet()
  {
    // Throws if the stored string is not a Findable.Set name.
    return StringToTargetSet(instance.sessionData.lastLevelSet);
  }

  public static bool HasLevelSessionData(string levelName)
  {
    for (int n = 0; n < instance.sessionData.levelSessions.Length; n++)
    {
      if (instance.sessionData.levelSessions[n].level == levelName)
      {
        return true;
      }
    }
    return false;
  }

  public static void AddLevelSessionData(string levelName)
  {
    LevelSessionData data = instance.sessionData.GetData(levelName);
    if (data != null)
    {
      Debug.LogWarning("Tried adding level session data while there is already an entry of this level in the data!");
      return;
    }

    data = new LevelSessionData(levelName);

    // same as what UnlockCurrentLevel would do
    if (LevelManager.IsUnlockedLevel(levelName))
    {
      data.unlocked = true;
    }

    // add it to data
    instance.sessionData.AddSessionData(data);
  }

  /// <summary>
  /// A level without an entry is silently ignored here, whereas the getters and setters below throw
  /// on a missing entry.
  /// </summary>
  public static void SetCameraData(string levelName, Vector3 cameraPosition, float orthographicSize)
  {
    LevelSessionData data = instance.sessionData.GetData(levelName);
    if (data != null)
    {
      data.cameraPosition = cameraPosition;
      data.cameraOrthographicSize = orthographicSize;
    }
  }

  public static Vector3 GetLastCameraPosition(string levelName)
  {
    return instance.sessionData.GetData(levelName).cameraPosition;
  }

  public static float GetLastCameraOrthographicSize(string levelName)
  {
    return instance.sessionData.GetData(levelName).cameraOrthographicSize;
  }

  public static void AddTimeSpentInLevel(string levelName, float timeSpent)
  {
    instance.sessionData.GetData(levelName).timeSpent += timeSpent;
  }

  public static float GetTimeSpentInLevel(string levelName)
  {
    return instance.sessionData.GetData(levelName).timeSpent;
  }

  public static void SetLevelUnlocked(string levelName, bool unlocked)
  {
    instance.sessionData.GetData(levelName).unlocked = unlocked;
  }

  public static bool GetLevelUnlocked(string levelName)
  {
    return instance.sessionData.GetData(levelName).unlocked;
  }

  public static void SetLevelChallengeCompleted(string levelName, bool challengeCompleted)
  {
    instance.sessionData.GetData(levelName).challengeCompleted = challengeCompleted;
  }

  public static bool GetLevelChallengeCompleted(string levelName)
  {
    return instance.sessionData.GetData(levelName).challengeCompleted;
  }

  public static void SetLevelVisited(string levelName, bool visited)
  {
    instance.sessionData.GetData(levelName).visited = visited;
  }

  public static bool GetLevelVisited(string levelName)
  {
    return instance.sessionData.GetData(levelName).visited;
  }

  public static void SetLevelEnoughFound(string levelName, bool enoughFound, Findable.Set set)
  {
    instance.sessionData.GetData(levelName).SetEnoughFound(set, enoughFound);
  }

  public static bool GetLevelEnoughFound(string levelName, Findable.Set set)
  {
    return instance.sessionData.GetData(levelName).GetEnoughFound(set);
  }

  /// <summary>
  /// The existence check comes first so the getters after it cannot throw. A level with no
  /// findables in the set counts as complete only through its challenge.
  /// </summary>
  public static bool GetLevelCompleted(string levelName, Findable.Set set)
  {
    if (!HasLevelSessionData(levelName))
      return false;
    if (!GetLevelUnlocked(levelName))
      return false;
    if (!GetLevelVisited(levelName))
      return false;

    int totalFindables = GetFindablesTotalCount(levelName, set);
    if (totalFindables > 0)
    {
      int found = GetFindablesFoundCount(levelName, set);
      return found == totalFindables;
    }
    else
    {
      // no findables in level, see if challenge was completed
      return GetLevelChallengeCompleted(levelName);
    }
  }

  /// <summary>
  /// Every level in levelSequence must be complete for the set. An empty sequence returns true.
  /// </summary>
  public static bool GetSetCompleted(Findable.Set set)
  {
    for (int n = 0; n < LevelManager.levelSequence.Length; ++n)
    {
      if(!GetLevelCompleted(LevelManager.levelSequence[n], set))
      {
        return false;
      }
    }

    return true;
  }
  
  /// <summary>
  /// Returns whether in a given level, the player chose to let the game auto-solve it.
  /// </summary>
  public static bool GetLevelForceAllFound(string levelName)
  {
    // Throws if the level has no session entry.
    return instance.sessionData.GetData(levelName).forceAllFound;
  }

  public static void VerifyLevels()
  {
    // The first pass walks backwards for the same reason as in VerifyFindables, so that indices
    // into the list copy stay aligned with the array.
    List<LevelSessionData> list = null;

    // first pass will find old data for levels that don't exist anymore and remove it from the save
    for (int n = instance.sessionData.levelSessions.Length - 1; n >= 0; --n)
    {
      if (!LevelManager.HasLevel(instance.sessionData.levelSessions[n].level))
      {
        if (list == null)
        {
          list = new List<LevelSessionData>(instance.sessionData.levelSessions);
        }

        if (!Application.isEditor)
          Debug.Log("Removing saved data for " + instance.sessionData.levelSessions[n].level + " because it doesn't (or no longer) appears in the required level sequence in the level manager.");

        list.RemoveAt(n);
      }
    }
    if (list != null)
    {
      instance.sessionData.levelSessions = list.ToArray();
    }

    // second pass makes sure all necessary levels listed 'unlocked = true' inside the level manager are unlocked sequentially.
    for (int n = 0; n < instance.sessionData.levelSessions.Length; ++n)
    {
      // This pass only unlocks and never locks. A level that LevelManager no longer marks as
      // unlocked keeps its saved unlock.
      if (!instance.sessionData.levelSessions[n].unlocked)
      {
        if (LevelManager.IsUnlockedLevel(instance.sessionData.levelSessions[n].level))
        {
          Debug.Log("Unlocking level because of level structure change: " + instance.sessionData.levelSessions[n].level);
          instance.sessionData.levelSessions[n].unlocked = true;
        }
      }
      
      // verify enough found state
      if (instance.sessionData.levelSessions[n].enoughFoundSetName.Length == 0)
      {
        // find the findables in this level
        int foundCount = 0;
        int totalCount = 0;
        
        // Counts findables of every set in the level, but stores the result under Set.One only.
        // This runs only when no set has an entry yet, so saves that already record one are left
        // unchanged.
        for (int m = 0; m < instance.findableData.findableData.Length; m++)
        {
          if (instance.findableData.findableData[m].level != instance.sessionData.levelSessions[n].level)
            continue;

          totalCount++;
          if (instance.findableData.findableData[m].found)
            foundCount++;
        }
        
        if (totalCount == 0)
        {
          // no findables in this level, so it will never be 'enough found' since it is considered a challenge level
          instance.sessionData.levelSessions[n].SetEnoughFound(Findable.Set.One, false);
        }
        else if(foundCount == totalCount || foundCount >= Findable.GetUnlockAmountForTargetCount(totalCount))
        {
            Debug.Log("Adding confirmed 'enoughfound' during level verification for " + instance.sessionData.levelSessions[n].level);
            instance.sessionData.levelSessions[n].SetEnoughFound(Findable.Set.One, true);
        }
      }
    }

    // A last level that LevelManager does not know falls back to the level selection menu.
    if (!LevelManager.HasLevel(instance.sessionData.lastLevelName))
    {
      instance.sessionData.lastLevelName = "Menu-LevelSelection";
    }
  }

  /// <summary>
  /// Throws if the level has no session entry. Only the found flags of the given set are cleared,
  /// and forceAllFound, so that VerifyFindables does not mark them found again. Unlocked, visited,
  /// timeSpent and cameraPosition are kept, and nothing is written to disk.
  /// </summary>
  public static void ResetLevel(string levelName, Findable.Set set)
  {
    // reset the session data
    if (GetFindablesTotalCount(levelName, set) > 0)
    {
      // if directly interacting with findables, reset those
      for (int n = 0; n < instance.findableData.findableData.Length; n++)
      {
        if (instance.findableData.findableData[n].level == levelName && instance.findableData.findableData[n].set == set)
        {
          instance.findableData.findableData[n].found = false;
        }
      }
    }

    // individual reset (not complete restart) needs to carefully disable parts of the session data.
    LevelSessionData session = instance.sessionData.GetData(levelName);
    session.cameraOrthographicSize = 0;
    session.challengeCompleted = false;
    session.SetEnoughFound(set, false);
    session.forceAllFound = false;
    // Recorded so that MergeSaveData keeps the later reset when saves are merged.
    instance.sessionData.lastResetTimeUtc = DateTimeOffset.UtcNow;
  }

  #region AchievementData

  [Serializable]
  public class AchievementData
  {
    public string achievementId = "undefined";

    public AchievementData()
    {
    }

    public AchievementData(string achievementId)
    {
      this.achievementId = achievementId;
    }
  }

  [Serializable]
  public class AchievementDataContainer
  {
    public AchievementData[] achievementData = new AchievementData[0];

    /// <summary>
    /// No duplicate check here. AddAchievementToUnlock does that before calling.
    /// </summary>
    public void AddAchievementData(AchievementData data)
    {
      AchievementData[] newAchievementData = new AchievementData[achievementData.Length + 1];

      for (int n = 0; n < achievementData.Length; ++n)
      {
        newAchievementData[n] = achievementData[n];
      }

      newAchievementData[newAchievementData.Length - 1] = data;

      achievementData = newAchievementData;
    }

    public bool HasAchievementData(string achievementId)
    {
      for (int n = 0; n < achievementData.Length; ++n)
      {
        if (achievementData[n].achievementId == achievementId)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Removes every entry with this id. Both add and remove assign a new array, so an array
    /// obtained earlier from GetAchievementsToUnlock does not change.
    /// </summary>
    public void RemoveAchievementData(string achievementId)
    {
      List<AchievementData> tempData = achievementData.ToList();
      tempData.RemoveAll(x => x.achievementId == achievementId);
      achievementData = tempData.ToArray();
    }

    public void ClearAchievementData()
    {
      achievementData = new AchievementData[0];
    }
  }

  public static void AddAchievementToUnlock(string achievementId)
  {
    if (instance.achievementData.achievementData.Any(x => x.achievementId == achievementId))
    {
      Debug.Log("Achievement " + achievementId + " already in save file");
      return;
    }
    instance.achievementData.AddAchievementData(new AchievementData { achievementId = achievementId });
  }

  public static bool HasAchievementData(string achievementId)
  {
    return instance.achievementData.HasAchievementData(achievementId);
  }

  /// <summary>
  /// Returns the live array. Changes are not saved until SaveAchievementData runs.
  /// </summary>
  public static AchievementData[] GetAchievementsToUnlock()
  {
    return instance.achievementData.achievementData;
  }

  public static void RemoveAchievementData(string achievementId)
  {
    instance.achievementData.RemoveAchievementData(achievementId);
  }

  #endregion

  /// <summary>
  /// Reads the same files this instance writes, so the current data is merged with the last saved
  /// state.
  /// </summary>
  private bool MergeSavedDataFromDisk()
  {
    Debug.Log("Merging data from disk into current save data.");

    // load from disk
    FindableDataContainer newFdc = Load<FindableDataContainer>(targetsDataPath) as FindableDataContainer;
    LevelSessionDataContainer newLsdc = Load<LevelSessionDataContainer>(sessionsDataPath) as LevelSessionDataContainer;

    return MergeDataIntoCurrentData(newFdc, newLsdc);
  }

  private void MergeSavedDataFromPlayerPrefs()
  {
    Debug.Log("Merging data from PlayerPrefs into current save data.");

    FindableDataContainer newFdc = Load<FindableDataContainer>(targetsDataPath, true) as FindableDataContainer;
    LevelSessionDataContainer newLsdc = Load<LevelSessionDataContainer>(sessionsDataPath, true) as LevelSessionDataContainer;

    MergeDataIntoCurrentData(newFdc, newLsdc);
  }

  private bool MergeDataIntoCurrentData(FindableDataContainer newFdc, LevelSessionDataContainer newLsdc)
  {
    // The merge changes these containers in place. Entries that exist only in the loaded data are
    // added by reference.
    FindableDataContainer originalFdc = findableData;
    LevelSessionDataContainer originalLsdc = sessionData;

    // Saving follows whether or not anything changed.
    bool modified = MergeSaveData(originalFdc, originalLsdc, newFdc, newLsdc);

    // save if necessary
    SaveAllData();

    return modified;
  }

  /// <summary>
  /// Merges two save data sets into one, retaining as much progress of both (such that neither set
  /// ends up with less progress).
  /// </summary>
  public static bool MergeSaveData(FindableDataContainer originalFdc, LevelSessionDataContainer originalLsdc, FindableDataContainer newFdc, LevelSessionDataContainer newLsdc)
  {
    // The result reports changes to flags, found states, added entries or the last level. Updates
    // to timeSpent and lastResetTime do not count.
    bool modified = false;

    // Null inputs count as empty. A replaced original is local to this method, so the caller does
    // not see the merge result for it.
    if (originalFdc == null)
    {
      originalFdc = new FindableDataContainer();
    }
    if (originalLsdc == null)
    {
      originalLsdc = new LevelSessionDataContainer();
    }
    if (newFdc == null)
    {
      newFdc = new FindableDataContainer();
    }
    if (newLsdc == null)
    {
      newLsdc = new LevelSessionDataContainer();
    }

    // findable data is simply set to 'found = true' when either of the two sets suggests is has been found.
    foreach (FindableData findableDataFromDisk in newFdc.findableData)
    {
      // Matches by level and name only; the set is not compared.
      var ownFindableData = originalFdc.HasFindableData(findableDataFromDisk.level, findableDataFromDisk.name);
      if (ownFindableData == null)
      {
        modified = true;
        // Added by reference, so the same entry object is shared with newFdc.
        originalFdc.AddFindableData(findableDataFromDisk);
      }
      else
      {
        bool preMergeFound = ownFindableData.found;
        ownFindableData.found = findableDataFromDisk.found || ownFindableData.found;
        if (preMergeFound != ownFindableData.found)
          modified = true;
      }
    }

    // session data is a little trickier
    foreach (LevelSessionData sessionDataFromDisk in newLsdc.levelSessions)
    {
      // Matched by level name. Camera data and forceAllFound always keep the original's values.
      var ownSessionData = originalLsdc.GetData(sessionDataFromDisk.level);
      if (ownSessionData == null)
      {
        modified = true;
        originalLsdc.AddSessionData(sessionDataFromDisk);
      }
      else
      {
        // if the level was visited at any point, make sure the save is aware of it by flipping to visited.
        bool preMergeVisited = ownSessionData.visited;
        ownSessionData.visited = sessionDataFromDisk.visited || ownSessionData.visited;
        if (preMergeVisited != ownSessionData.visited)
          modified = true;

        // if a challenge has been completed at any point, mark the session as such
        bool preMergeChallengeCompleted = ownSessionData.challengeCompleted;
        ownSessionData.challengeCompleted = sessionDataFromDisk.challengeCompleted || ownSessionData.challengeCompleted;
        if (preMergeChallengeCompleted != ownSessionData.challengeCompleted)
          modified = true;

        // deal with each possible 'enough found' set (one, all etc.)
        string[] setNames = Enum.GetNames(typeof(Findable.Set));
        for (int n = 0; n < setNames.Length; ++n)
        {
          Findable.Set set = (Findable.Set)Enum.Parse(typeof(Findable.Set), setNames[n]);

          int enoughFoundSetIndex1 = Array.IndexOf(ownSessionData.enoughFoundSetName, setNames[n]);
          int enoughFoundSetIndex2 = Array.IndexOf(sessionDataFromDisk.enoughFoundSetName, setNames[n]);

          // Sets recorded on neither side are skipped, so no empty entries are created. For
          // example, if own has One=false and the other has One=true, One becomes true and
          // modified is set.
          if (enoughFoundSetIndex1 != -1 || enoughFoundSetIndex2 != -1)
          {
            bool combinedEnoughFound = ownSessionData.GetEnoughFound(set) || sessionDataFromDisk.GetEnoughFound(set);
            if (combinedEnoughFound != ownSessionData.GetEnoughFound(set))
              modified = true;
            ownSessionData.SetEnoughFound(set, combinedEnoughFound);
          }
        }

        // if the level was unlocked at any point, make sure the save is aware of it by flipping to unlocked.
        bool preMergeUnlocked = ownSessionData.unlocked;
        ownSessionData.unlocked = sessionDataFromDisk.unlocked || ownSessionData.unlocked;
        if (ownSessionData.unlocked != preMergeUnlocked)
          modified = true;

        // time is easier, the longer time spent the better
        ownSessionData.timeSpent = Mathf.Max(sessionDataFromDisk.timeSpent, ownSessionData.timeSpent);
      }
    }

    // the concept of what is the 'last' level is a little subjective. Level 3, 5 and 2 are all last in some ways
    // so for the purpose of this merge, assert which is last (from the level manager levelSequence!) and accept data
    // from whichever on is 'later' in the list.
    int newLsdcLevelIndex = Array.IndexOf(LevelManager.levelSequence, newLsdc.lastLevelName);
    int originalLsdcLevelIndex = Array.IndexOf(LevelManager.levelSequence, originalLsdc.lastLevelName);
    // A name missing from levelSequence has index -1 and loses to any listed level. For example,
    // if the new name is at index 4 and the original at 2, the new name is taken.
    if(newLsdcLevelIndex > originalLsdcLevelIndex)
    {
      originalLsdc.lastLevelName = newLsdc.lastLevelName;
      modified = true;
    }
    else if(newLsdcLevelIndex == -1 && originalLsdcLevelIndex == -1 &&
      originalLsdc.lastLevelName != "Menu-LevelSelection")
    {
      // this may happen during dev when the whole structure of the game has changed
      originalLsdc.lastLevelName = "Menu-LevelSelection"; // set it to a new valid value
      modified = true;
    }

    // last reset time -- if either set was reset later, take that as the valid one.
    // this can avoid initial targets found on one set to retrigger findable achievements,
    // should they have been already been obtained.
    if(newLsdc.lastResetTime > originalLsdc.lastResetTime)
    {
      originalLsdc.lastResetTime = newLsdc.lastResetTime;
    }

    return modified;
  }

  private static Findable.Set StringToTargetSet(string targetSetString)
  {
    return (Findable.Set)Enum.Parse(typeof(Findable.Set), targetSetString);
  }

  private void ReloadGame()
  {
    // Loads the last level only when LevelManager reports that a reload is needed.
    if(LevelManager.RequireReloadAfterProgressHack())
    {
      LevelManager.LoadLevel(GetLastLevel());
    }
  }

  /// <summary>
  /// Forces the game to acknowledge all targets as found within the
  /// level named.
  /// </summary>
  /// <param name="levelName"></param>
  public static void ForceAllFoundInLevel(string levelName)
  {
    if(Array.IndexOf(LevelManager.levelSequence, levelName) == -1)
    {
      Debug.LogError("Couldn't find a level named " + levelName + " so couldn't unlock everything in it.");
      return;
    }
    
    // force (create, if necessary) session data of this level
    LevelSessionData leveldata = instance.sessionData.GetData(levelName);
    if(leveldata == null)
    {
      leveldata = new LevelSessionData(levelName);
      instance.sessionData.AddSessionData(leveldata);
    }

    // Only Set.One is marked as enough found. Findable entries are set to found later by
    // VerifyFindables through forceAllFound. Nothing is saved here.
    leveldata.unlocked = true;
    leveldata.visited = true;
    leveldata.challengeCompleted = true;
    leveldata.forceAllFound = true;
    leveldata.SetEnoughFound(Findable.Set.One, true);

    instance.sessionData.lastResetTimeUtc = DateTimeOffset.UtcNow;
  }

  public static void ForceAllFoundUntilLevel(string levelName)
  {
    // force this level and everything that came before it
    int indexof = Array.IndexOf(LevelManager.levelSequence, levelName);
    if (indexof == -1)
    {
      Debug.LogError("Couldn't find a level named " + levelName + " so couldn't unlock everything up to that point.");
      return;
    }

    Debug.Log("Forcing everything up to " + levelName + " to unlock.");

    // Inclusive, so the named level is forced too.
    for (int n = 0; n <= indexof; ++n)
    {
      ForceAllFoundInLevel(LevelManager.levelSequence[n]);
    }

    // start forcing the 'unlocked' flag of the next level, which will allow the player to
    // 'see' in the overworld that the level is present, but they're still free to visit and
    // find findables before actually opening the level(s).
    if (indexof + 1 < LevelManager.levelSequence.Length)
    {
      LevelSessionData nextLevel = instance.sessionData.GetData(LevelManager.levelSequence[indexof + 1]);
      if (nextLevel == null)
      {
        nextLevel = new LevelSessionData(LevelManager.levelSequence[indexof + 1]);
        instance.sessionData.AddSessionData(nextLevel);
      }
      // Only unlocked is set. Visited and the other flags keep their values.
      nextLevel.unlocked = true;
    }

    instance.ReloadGame();
  }
  
  public static void ForceAllFoundForSet(string set)
  {
    // All -1 entries mark an unknown set name, which the check on the first element below detects.
    int[] themeLevels = new int[] { -1, -1, -1, -1, -1, -1 };

    switch(set)
    {
      case "Forest":
        // Theme arrays hold indices into levelSequence.
        themeLevels = LevelManager.themeForest;
        break;
      case "DryLands":
        themeLevels = LevelManager.themeDryLands;
        break;
      case "City":
        themeLevels = LevelManager.themeCity;
        break;
      case "Snow":
        themeLevels = LevelManager.themeSnow;
        break;
      case "Beach":
        themeLevels = LevelManager.themeBeach;
        break;
      case "Band":
        themeLevels = LevelManager.themeBand;
        break;
      case "Factory":
        themeLevels = LevelManager.themeFactory;
        break;
      default:
        Debug.LogError("Couldn't find a set named " + set + " so couldn't unlock everything in it.");
        break;
    }

    if (themeLevels[0] == -1)
      return;

    for (int n = 0; n < themeLevels.Length; ++n)
    {
      ForceAllFoundInLevel(LevelManager.levelSequence[themeLevels[n]]);
    }

    instance.ReloadGame();
  }
}
