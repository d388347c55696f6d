// Stand-in for the Android Native plugin's Google Play Games achievements (GooglePlayManager): the player's achievements, read from Resources/GooglePlay/Achievements.csv, kept in memory by id.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GPAchievementState
{
    STATE_UNLOCKED,
    STATE_REVEALED,
    STATE_HIDDEN,
}

public enum GPAchievementType
{
    TYPE_STANDARD,
    TYPE_INCREMENTAL,
}

public enum GP_GamesStatusCodes
{
    STATUS_OK,
    STATUS_ACHIEVEMENT_UNKNOWN,
}

public class GooglePlayResult
{
    public GP_GamesStatusCodes Response;
    public string Message;

    public GooglePlayResult(GP_GamesStatusCodes response, string message)
    {
        Response = response;
        Message = message;
    }

    public bool IsSucceeded
    {
        get { return Response == GP_GamesStatusCodes.STATUS_OK; }
    }
}

public class GP_AchievementResult : GooglePlayResult
{
    public GP_AchievementResult(GP_GamesStatusCodes response, string message) : base(response, message)
    {
    }
}

public class GPAchievement
{
    private string _name;
    private GPAchievementType _type;
    private int _totalSteps;
    internal GPAchievementState _state;
    internal int _currentSteps;

    public GPAchievement(string name, GPAchievementType type, GPAchievementState state, int totalSteps)
    {
        _name = name;
        _type = type;
        _state = state;
        _totalSteps = totalSteps;
    }

    public string Name { get { return _name; } }
    public GPAchievementType Type { get { return _type; } }
    public GPAchievementState State { get { return _state; } }
    public int CurrentSteps { get { return _currentSteps; } }
    public int TotalSteps { get { return _totalSteps; } }
}

public class GooglePlayManager
{
    public static event Action<GooglePlayResult> ActionAchievementsLoaded = delegate { };
    public static event Action<GP_AchievementResult> ActionAchievementUpdated = delegate { };

    private static GooglePlayManager _Instance;

    // Loaded achievements by id, in the file's order.
    private Dictionary<string, GPAchievement> _achievements;

    public static GooglePlayManager Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = new GooglePlayManager();
            return _Instance;
        }
    }

    // Null until the achievements are loaded, or for an unknown id.
    public GPAchievement GetAchievement(string id)
    {
        GPAchievement achievement;
        if (_achievements != null && id != null && _achievements.TryGetValue(id, out achievement))
            return achievement;
        return null;
    }

    // Reads the player's achievements once (file columns: Id,Name,Type,State,TotalSteps); later loads keep their progress.
    public void LoadAchievements()
    {
        if (_achievements == null)
        {
            _achievements = new Dictionary<string, GPAchievement>();
            TextAsset asset = Resources.Load<TextAsset>("GooglePlay/Achievements");
            string[] lines = asset == null ? new string[0] : asset.text.Split('\n');
            for (int i = 1; i < lines.Length; i++)
            {
                string[] fields = lines[i].TrimEnd('\r').Split(',');
                if (fields.Length < 5)
                    continue;
                _achievements[fields[0]] = new GPAchievement(fields[1],
                    (GPAchievementType)Enum.Parse(typeof(GPAchievementType), fields[2]),
                    (GPAchievementState)Enum.Parse(typeof(GPAchievementState), fields[3]), int.Parse(fields[4]));
            }
        }
        ActionAchievementsLoaded(new GooglePlayResult(GP_GamesStatusCodes.STATUS_OK, _achievements.Count + " achievements loaded"));
    }

    public void UnlockAchievementById(string id)
    {
        GPAchievement achievement = GetAchievement(id);
        if (achievement != null)
        {
            achievement._state = GPAchievementState.STATE_UNLOCKED;
            achievement._currentSteps = achievement.TotalSteps;
        }
        Updated(id, achievement, "unlocked");
    }

    // Adds steps (up to the total); reaching the total unlocks it.
    public void IncrementAchievementById(string id, int numSteps)
    {
        GPAchievement achievement = GetAchievement(id);
        if (achievement != null && achievement.State != GPAchievementState.STATE_UNLOCKED)
        {
            achievement._currentSteps = Math.Min(achievement.TotalSteps, achievement.CurrentSteps + numSteps);
            achievement._state = achievement.CurrentSteps >= achievement.TotalSteps ? GPAchievementState.STATE_UNLOCKED : GPAchievementState.STATE_REVEALED;
        }
        Updated(id, achievement, "incremented by " + numSteps);
    }

    // Prints the achievements as the Google Play achievements screen would list them.
    public void ShowAchievementsUI()
    {
        Debug.Log("Google Play achievements:");
        if (_achievements == null)
            return;
        foreach (GPAchievement achievement in _achievements.Values)
        {
            if (achievement.State == GPAchievementState.STATE_HIDDEN)
                Debug.Log("  (hidden)");
            else
                Debug.Log("  " + achievement.Name + ": " + (achievement.State == GPAchievementState.STATE_UNLOCKED ? "unlocked" : "locked")
                          + (achievement.Type == GPAchievementType.TYPE_INCREMENTAL ? " " + achievement.CurrentSteps + "/" + achievement.TotalSteps : ""));
        }
    }

    private void Updated(string id, GPAchievement achievement, string what)
    {
        if (achievement == null)
            ActionAchievementUpdated(new GP_AchievementResult(GP_GamesStatusCodes.STATUS_ACHIEVEMENT_UNKNOWN, "no achievement " + id));
        else
            ActionAchievementUpdated(new GP_AchievementResult(GP_GamesStatusCodes.STATUS_OK, achievement.Name + " " + what));
    }
}
