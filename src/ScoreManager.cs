/*
 * Holds run and lifetime scores as static properties backed by PlayerPrefs. Reset reloads the
 * saved values and zeroes the run, SetDistance only raises the run distance and refreshes the
 * label, and RecordScores adds the run to the total and saves any new highs. IsNewHighscore and
 * IsNewBestDistance compare against the stored highs, which RecordScores updates.
 */
using UnityEngine;

public class ScoreManager : MonoSingleton<ScoreManager>
{
    private static ScoreManager Instance;
    public static int Coins { get; private set; }
    public static int Score { get; private set; }
    public static int Highscore { get; private set; }
    public static float Distance { get; private set; }
    public static float DistanceHighscore { get; private set; }
    public static float TotalDistance { get; private set; }

    public UILabel scoreDisplay;
    [SerializeField]
    private bool clearDataOnStartup;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        Reset();
    }

    public static void Reset()
    {
        Coins = PlayerPrefs.GetInt("coins", 0);
        Score = 0;
        Highscore = PlayerPrefs.GetInt("highscore", 0);
        Distance = 0;
        DistanceHighscore = PlayerPrefs.GetFloat("distance", 0);

        // The -1 default shows that no "totaldistance" key exists yet; in that case the total is
        // taken from "stats_total_distance" divided by 10.
        TotalDistance = PlayerPrefs.GetFloat("totaldistance", -1);

        if (TotalDistance == -1)
            TotalDistance = PlayerPrefs.GetFloat("stats_total_distance", 0) / 10;

        SetScoreText();
    }

    public static void AddToCoins(int amount)
    {
        Coins += amount;
        PlayerPrefs.SetInt("coins", Coins);
    }

    public static void RecordScores()
    {
        TotalDistance += Distance;
        PlayerPrefs.SetFloat("totaldistance", TotalDistance);

        if (Score > Highscore)
        {
            Highscore = Score;
            PlayerPrefs.SetInt("highscore", Highscore);
        }
        if (Distance > DistanceHighscore)
        {
            DistanceHighscore = Distance;
            PlayerPrefs.SetFloat("distance", DistanceHighscore);
        }
    }

    public static void AddToScore(int amount)
    {
        Score += amount;
    }

    public static void SetDistance(float distance)
    {
        // Within a run, distance only ever increases.
        if (distance > Distance)
        {
            Distance = distance;
            SetScoreText();
        }
    }

    public static bool IsNewHighscore()
    {
        return Score > Highscore;
    }

    public static bool IsNewBestDistance()
    {
        return Distance > DistanceHighscore;
    }

    public static void SetScoreText()
    {
        // Instance is set in Awake, so calls made before then skip the label.
        if (Instance != null)
        {
            // Shows distance divided by 10 and truncated, so 1234.5 displays as 123.
            Instance.scoreDisplay.text = ((int)(Distance / 10)).ToString();
        }
    }
}
