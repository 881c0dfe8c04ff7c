/*
 * Runs the endless vertical level. Awake builds the moon with its grapple and gravity ring, and
 * Init resets the camera, pools and edges for each run. Update drives the start-game zoom, spawns
 * planets ahead of the moon and pools those left behind, detects death and handles the back
 * button. MoonDied starts the shards, the audio fade and the background flash. A later tap calls
 * ResetLevel, which screenshots the run's most notable height (tracked by CheckForScreenCapture),
 * records scores and runs Init again.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelManager : MonoSingleton<LevelManager>
{
    /// <summary>
    /// Planets are spawned until the next spawn height is no more than this far above the moon.
    /// </summary>
    private const float generationDistance = 50;

    public static string AnalyticsPlayMode;

    public static string LevelName = string.Empty;

    public float slowdownDuration = 1.5f;
    /// <summary>
    /// Bodies further than this below the moon go back to their pools; the value also sets how far
    /// back the camera stops after death and scales planet growth.
    /// </summary>
    private const float trackBackDistance = 500f;

    public GrappleMoon moon { get; protected set; }
    public List<CelestialBody> CelestialBodies { get; protected set; }

    /// <summary>
    /// Set once the moon has died, so later Inits in menu mode open the end-level screen instead of
    /// the main menu.
    /// </summary>
    private bool runAtLeastOnce = false;
    private float startGameTransitionTimer = 0;

    public const float LevelBounds = 12f;

    //prefabs
    public GrappleMoon grapplemoonPrefab;
    public Grapple grapplePrefab;
    public GravityWell gravityRingPrefab;

    //other components
    public VerticalFollow vertCamera;
    public Camera bgCamera;
    public HighscoreBar bestDistance;
    public HighscoreBar lastDistance;
    private int totalGeneratedPanets = 0;

    //Pools
    public SpritePool celestialBodyPool;
    public SpritePool collectablePool;
    public Transform levelEdgeContainer;
    public SpritePool shardsPool;
    private Material shardMaterial;

    /// <summary>
    /// Half-width for random planet x, three units inside LevelBounds (9 when LevelBounds is 12).
    /// </summary>
    private float spawnBounds;
    /// <summary>
    /// Height at which the next planet is placed; it only rises during a run and Init resets it to
    /// 75.
    /// </summary>
    private float nextPlanetHeight;


    /// <summary>
    /// True while the moon is past LevelBounds and the edges are not blocking.
    /// </summary>
    private bool moonOutside = false;

    //Endgame stuff
    private bool endGame = false;
    private Color screenBGColor;
    public Color deathBGColor;
    private float deathFlashTimer = 0;
    public bool startInMenu = true;

    //Effects
    public ScreenShake screenShake;

    //Tutorial
    public static bool TutorialMode = false;

    //Screenshotz
    private float lastHeight = 0;
    /// <summary>
    /// Seconds the camera has risen no more than 2 units; the longest such stall beyond 2 s becomes
    /// bestEventTime, and its height becomes bestEventHeight.
    /// </summary>
    private float screenCapTimer = 0;
    private float bestEventTime = 0;
    private float bestEventHeight = 0;
    private Vector3 bgLocalPos;
    private Texture2D capturedImage = null;
    public SpriteRenderer hashTag;

    //Special planets
    private int specialPlanetCount = 1;
    public SpritePool specialPlanetPool;

    protected override void Awake()
    {
        base.Awake();

        Application.targetFrameRate = 60;

        //device detection
        DeviceInfo.InitData();

        EtceteraAndroid.enableImmersiveMode(true);

        
        //set up the moon and the grapple
        moon = Instantiate(grapplemoonPrefab) as GrappleMoon;
        moon.grapple = Instantiate(grapplePrefab) as Grapple;
        //set up the gravity spheres
        moon.orbitCircle = Instantiate(gravityRingPrefab) as GravityWell;

        moon.grapple.parent = moon.transform;

        //Planets
        CelestialBodies = new List<CelestialBody>();

        //Set tutorial
        TutorialMode = PlayerPrefs.GetInt("tutorial", 0) == 0;

        // Kept so the death flash and the screenshot can restore the normal background colour.
        screenBGColor = vertCamera.camera.backgroundColor;
    }

    void Start()
    {
        Init();
    }

    void Init()
    {
        LevelName = Application.loadedLevelName;
        endGame = false;
        hashTag.enabled = false;

        spawnBounds = LevelBounds - 3;
        nextPlanetHeight = 75;
        CelestialBody.RotationScale = 1;

        //Distance bar
        bestDistance.Init(ScoreManager.DistanceHighscore);

        moon.transform.position = Vector3.zero;
        moon.grapple.transform.position = Vector3.zero;
        moon.Init();
        // Camera and background share the same ortho size, 13 scaled by the device screen ratio.
        vertCamera.Reset(0, 13 * DeviceInfo.ScreenRatio);
        bgCamera.orthographicSize = 13 * DeviceInfo.ScreenRatio;
        lastHeight = -1;
        bestEventHeight = -1;
        bestEventTime = 0;

        LevelEdge.SetBlocked(true);
        LevelEdge.SetEdgeCollider(true, true);
        LevelEdge.SetEdgeCollider(false, true);

        // Returns every pooled object and empties CelestialBodies, so generation starts again from
        // height 75.
        ClearData();

        // In menu mode the camera is raised and zoomed in, and the moon sits at y -10, the height
        // Update uses to decide whether to pause it in menus.
        if (startInMenu)
        {
            vertCamera.Reset(15f, 13 * DeviceInfo.ScreenRatio * 0.75f);
            moon.transform.position = Vector3.up * -10;
            moon.grapple.transform.position = moon.transform.position;

            if (runAtLeastOnce)
                UIStateManager.SwitchScreen(UIMenus.EndLevelScreen);
            else
                UIStateManager.SwitchScreen(UIMenus.MainMenu);
        }

        startGameTransitionTimer = 0;

        // Resets the special planet count so the first special planet again appears past 1000.
        specialPlanetCount = 1;
        totalGeneratedPanets = 0;
    }

    public void SetTutorial(bool on)
    {
        TutorialMode = on;

        ((GameScreen)UIStateManager.GetMenu(UIMenus.GameScreen)).SetTutorial(TutorialMode, moon);
    }

    private void ClearData()
    {
        celestialBodyPool.ReturnAllToPool();
        CelestialBodies.Clear();

        specialPlanetPool.ReturnAllToPool();

        collectablePool.ReturnAllToPool();

        shardsPool.ReturnAllToPool();
    }

    /// <summary>
    /// The capture must run before Init, because Init resets lastHeight and bestEventHeight, which
    /// the capture reads; scores are also recorded before Init starts the next run.
    /// </summary>
    public static void ResetLevel()
    {
        //take screenshot
        Instance.CaptureBestEvent();

        //save height and scores
        EndLevelMenu.SetDistance(ScoreManager.Distance);
        ScoreManager.RecordScores();
        Instance.Init();
    }

    public static void StartLevel()
    {
        //initiate camera transition
        Instance.startGameTransitionTimer = 0.5f;
        InputManager.CancelInput(0.5f);
        Instance.moon.Pause(false);

        ScoreManager.Reset();
        UIStateManager.SwitchScreen(UIMenus.GameScreen);
    }

    void Update()
    {
        //Start transition
        if (startGameTransitionTimer > 0)
        {
            startGameTransitionTimer -= Time.deltaTime;

            if (startGameTransitionTimer <= 0)
            {
                vertCamera.SetOrthoSize(13 * DeviceInfo.ScreenRatio);
                vertCamera.cameraOffset.y = 7.5f;
            }
            else
            {
                // timer * 2 runs from 1 to 0, so the ortho size eases from 5 to 13 * ScreenRatio
                // and the offset from 3 to 7.5. With 0.25 s left, both are halfway.
                vertCamera.SetOrthoSize(Mathf.Lerp(13 * DeviceInfo.ScreenRatio, 5, startGameTransitionTimer * 2));
                vertCamera.cameraOffset.y = Mathf.Lerp(7.5f, 3, startGameTransitionTimer * 2);
            }

            // During the transition, nothing else in Update runs.
            return;
        }

        //Pause moon when in menus
        if (UIStateManager.CurrentMenu != UIMenus.GameScreen)
        {
            // In menus the moon is frozen at or above y -10 and left running below it.
            if (moon.transform.position.y >= -10)
            {
                if (!moon.Paused)
                    moon.Pause(true);
            }
            else
            {
                if (moon.Paused)
                    moon.Pause(false);
            }
        }

        if (endGame)
        {
            // Taps are ignored until the camera's end timer passes 0.1.
            if (vertCamera.endGameTimer > 0.1f && InputManager.GetInputState() == InputState.Pressed)
            {
                ResetLevel();
            }
            return;
        }

        // Screenshot tracking and generation only run while the game has not ended.
        CheckForScreenCapture();

        LevelGenerationUpdate();

        if (!moon.Dying)
        {
            //Check for edges of the screen
            if (moon.transform.position.y < (vertCamera.height - LevelBounds))
            {
                AchievementManager.UnlockAchievement(Achievements.LockTheDoor);

                moon.Kill(new Vector3(moon.transform.position.x,20,0));
            }

            if (moon.transform.position.x > LevelBounds || moon.transform.position.x < -LevelBounds)
            {
                // With the edges blocking, passing 13 on either side changes that side's edge
                // collider before the kill.
                if (LevelEdge.IsBlocking())
                {
                    //block all edges
                    if (moon.transform.position.x > 13)
                    {
                        LevelEdge.SetEdgeCollider(false, false);
                    }
                    else if (moon.transform.position.x < -13)
                    {
                        LevelEdge.SetEdgeCollider(true, false);
                    }
                    
                    moon.Kill(moon.velocity);
                }
                else if (!moonOutside)
                {
                    moonOutside = true;
                }
            }
            else if (moonOutside)
            {
                moonOutside = false;
            }
        }

        //Check for the moon dying
        if (moon.Dead || (moon.Dying && InputManager.GetInputState() == InputState.Pressed))
        {
            if (!endGame)
            {
                Settings.TotalDeaths++;
                Settings.SaveData();

                vertCamera.SetEndGame();
                endGame = true;

                AudioController.Play("reverse");
    
                FlurryAndroid.endTimedEvent(AnalyticsPlayMode);
            }
        }

        //Back button
        if (Input.GetKeyDown(KeyCode.Escape) && UIStateManager.Transitioning == false)
        {
            if (UIStateManager.CurrentMenu == UIMenus.GameScreen)
            {
                //kill moon
                if (!moon.Dead && !moon.Dying) 
                    moon.Kill(Vector3.zero);
            }
            else if (UIStateManager.CurrentMenu == UIMenus.MainMenu)
            {
                Application.Quit();
            }
            else if (UIStateManager.CurrentMenu == UIMenus.Settings 
                || UIStateManager.CurrentMenu == UIMenus.EndLevelScreen)
            {
                UIStateManager.SwitchScreen(UIMenus.MainMenu);
            }
        }
    }

    void FixedUpdate()
    {
        // Keeps the edge colliders level with the camera on every physics step.
        levelEdgeContainer.transform.position = Vector3.up * vertCamera.transform.position.y; ;
    }

    public void MoonDied(Vector3 pos, Vector3 velocity, Color color)
    {
        bestDistance.SetNewHeight(ScoreManager.Distance, false);
        lastDistance.SetNewHeight(ScoreManager.Distance, true);

        StartCoroutine(SpawnDeathShards(pos, velocity, color));
        LevelEdge.SetEndLevel();

        runAtLeastOnce = true;

        // Example: moon at 800 with ortho size 13 gives 800 - 500 + 26 = 326, or 726 in short
        // trail mode. The clamp below keeps it at least 26.
        vertCamera.endStopHeight = moon.transform.position.y - (Settings.ShortTrailMode ? 100 : trackBackDistance) + vertCamera.camera.orthographicSize * 2;

        if (vertCamera.endStopHeight < vertCamera.camera.orthographicSize * 2)
        {
            vertCamera.endStopHeight = vertCamera.camera.orthographicSize * 2;
        }

        // Over slowdownDuration, music volume and pitch ease down to 0.125.
        StartCoroutine(FadeVolumeAndPitch(slowdownDuration, 0.125f, AudioController.GetCurrentMusic().primaryAudioSource));
        AudioController.Play("crash");

        StartCoroutine(DeathColorBackground());
    }

    /// <summary>
    /// The ratio duration / durationTotal goes from 1 to 0, so both values move from their starting
    /// levels to final. Mathf.Lerp clamps the ratio, so a negative last step still lands exactly on
    /// final.
    /// </summary>
    IEnumerator FadeVolumeAndPitch(float duration, float final, AudioSource source)
    {
        if (!Settings.AudioOn)
            yield break;

        float durationTotal = duration;

        float initVolume = source.volume;
        float initPitch = source.pitch;

        while (duration > 0)
        {
            duration -= Time.deltaTime;
            source.volume = Mathf.Lerp(final, initVolume, duration / durationTotal);
            source.pitch = Mathf.Lerp(final, initPitch, duration / durationTotal);
            yield return 0;
        }
    }

    IEnumerator DeathColorBackground()
    {
        deathFlashTimer = 0.25f;
        screenShake.StartShaking(2, 0.25f);

        while (true)
        {
            // Yielding a plain value waits one frame.
            yield return 2;

            deathFlashTimer -= Time.deltaTime;

            if (deathFlashTimer < 0)
            {
                vertCamera.camera.backgroundColor = screenBGColor;
                break;
            }

            // deathFlashTimer * 4 goes from 1 to 0 over 0.25 s, fading from deathBGColor back to
            // the normal background.
            vertCamera.camera.backgroundColor = Color.Lerp(screenBGColor, deathBGColor, deathFlashTimer * 4);
        }
    }

    private void CheckForScreenCapture()
    {
        // A stall is counted while the camera is within 2 units of lastHeight, or while lastHeight
        // is over trackBackDistance below the moon. Example: lastHeight 300 and camera at 301
        // keeps counting, while camera at 303 sets lastHeight to 303 and restarts the timer.
        if (vertCamera.height <= lastHeight + 2 
            || lastHeight < moon.transform.position.y - trackBackDistance)
        {
            screenCapTimer += Time.deltaTime;

            if (screenCapTimer > 2 && screenCapTimer > bestEventTime)
            {
                bestEventHeight = lastHeight;
                bestEventTime = screenCapTimer;
            }
        }
        else
        {
            lastHeight = vertCamera.height;
            screenCapTimer = 0;
        }
    }

    /// <summary>
    /// Captures a screenshot of the best moment of the last run
    /// </summary>
    private void CaptureBestEvent()
    {
        Debug.Log("Screenshot");

        // With no recorded event, or one below where the camera stopped, the shot falls back to 10
        // below the last height.
        if(bestEventHeight == -1 || bestEventHeight < vertCamera.endStopHeight)
        {
            bestEventHeight = lastHeight - 10;
        }

        Vector3 lastPos = vertCamera.transform.position;

        // PrepForCapture and RestoreAfterCapture must pair up: one adds 10 to the ortho size and
        // moves the cameras, the other undoes it.
        PrepForCapture();

        //create the texture to render to
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 8);

        //Take the image
        //regular camera
        vertCamera.camera.targetTexture = rt;
        vertCamera.camera.Render();

        //UI Camera
        UICamera.list[0].camera.targetTexture = rt;
        UICamera.list[0].camera.Render();

        //create image
        if (capturedImage == null)
        {
            capturedImage = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
            capturedImage.name = "Screenshot";
        }

        // ReadPixels reads from the active render texture, so it must be set first; Apply then
        // uploads the pixels.
        RenderTexture.active = rt;
        capturedImage.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0, false);
        capturedImage.Apply();

        //clean up
        RenderTexture.active = null;
        vertCamera.camera.targetTexture = null;
        UICamera.list[0].camera.targetTexture = null;

        Destroy(rt);

        RestoreAfterCapture(lastPos);
    }

    private void PrepForCapture()
    {
        // Centres the camera half the ortho size below the event height, before the 10-unit
        // zoom-out.
        vertCamera.transform.position = new Vector3(0, bestEventHeight - vertCamera.camera.orthographicSize * 0.5f, vertCamera.transform.position.z);

        levelEdgeContainer.transform.position = Vector3.up * vertCamera.transform.position.y;

        vertCamera.camera.orthographicSize += 10;

        //hide other stuff
        bestDistance.gameObject.SetActive(false);
        lastDistance.gameObject.SetActive(false);

        //set backgrounds
        vertCamera.camera.backgroundColor = screenBGColor;
        vertCamera.camera.clearFlags = CameraClearFlags.SolidColor;

        // Saved so RestoreAfterCapture can return the background camera to its local position.
        bgLocalPos = bgCamera.transform.localPosition;

        bgCamera.transform.position = vertCamera.transform.position;

        //Show #
        hashTag.enabled = true;
    }

    private void RestoreAfterCapture(Vector3 lastPos)
    {
        vertCamera.transform.position = lastPos;
        levelEdgeContainer.transform.position = Vector3.up * vertCamera.transform.position.y;
        vertCamera.camera.orthographicSize -= 10;

        //show other stuff
        bestDistance.gameObject.SetActive(true);
        lastDistance.gameObject.SetActive(true);

        vertCamera.camera.clearFlags = CameraClearFlags.Depth;

        bgCamera.transform.localPosition = bgLocalPos;

        //Hide #
        hashTag.enabled = false;
    }

    public static Texture2D GetLastScreenshot()
    {
        // Null until the first ResetLevel has captured an image.
        return Instance.capturedImage;
    }


    /// <summary>
    /// Generate celestial bodies ahead of the moon and return those left far behind to their pools
    /// </summary>
    private void LevelGenerationUpdate()
    {
        // Several planets may be spawned in one frame if the moon has moved far.
        while (moon.transform.position.y + generationDistance > nextPlanetHeight)
        {
            GenerateRandomPlanet();
        }

        //Return things that are thrown out of the camera;
        for (int i = 0; i < CelestialBodies.Count; i++)
        {
            if (CelestialBodies[i].transform.position.y < moon.transform.position.y - trackBackDistance)
            {
                if (CelestialBodies[i].IsSpecial)
                {
                    specialPlanetPool.ReturnToPool(CelestialBodies[i]);
                }
                else
                {
                    celestialBodyPool.ReturnToPool(CelestialBodies[i]);
                }
                CelestialBodies.RemoveAt(i);
                i--;
            }
            else
            {
                break;
            }
        }
    }

    private void GenerateRandomPlanet()
    {
        CelestialBody newPlanet = null;

        // Special sprites cycle by (count - 1) % sprite count; the third special planet, past
        // 3000, uses index 2 modulo the count.
        if (nextPlanetHeight > specialPlanetCount * 1000)
        {
            newPlanet = specialPlanetPool.GetFromPool(new Vector3(UnityEngine.Random.Range(-spawnBounds, spawnBounds), nextPlanetHeight, 0),
                (specialPlanetCount - 1) % specialPlanetPool.sprites.Length, transform) as CelestialBody;
            specialPlanetCount++;

            // A special planet becomes the screenshot event with time 3, and only a stall longer
            // than 3 s replaces it.
            bestEventHeight = newPlanet.transform.position.y;
            bestEventTime = 3;
        }
        else
        {
            newPlanet = celestialBodyPool.GetFromPool(new Vector3(UnityEngine.Random.Range(-spawnBounds, spawnBounds), nextPlanetHeight, 0), transform) as CelestialBody;
        }
        CelestialBodies.Add(newPlanet);

        if (Settings.PlanetsGrow)
        {
            // The upper size is min(1 + height / 500, 3); for example, 750 gives 2.5 and 1000 or
            // more gives 3.
            newPlanet.SetSize(UnityEngine.Random.Range(0.5f, Mathf.Min(1 + (int)nextPlanetHeight / trackBackDistance, 3)));
        }
        else
        {
            newPlanet.SetSize(1);
        }

        //COlours
        newPlanet.renderer.color = Colors.GetNext();

        // The first planet always sits at x 5 at normal size.
        if (CelestialBodies.Count == 1)
        {
            //First Planet
            newPlanet.transform.position = new Vector3(5, newPlanet.transform.position.y, 0);

            //Make it normal size
            newPlanet.SetSize(1);
        }
        else if (CelestialBodies.Count < 6)
        {
            //keep more to the centre at the start
            if (Mathf.Abs(newPlanet.transform.position.x) < 2.5f)
            {
                newPlanet.transform.position += Vector3.right * (UnityEngine.Random.Range(2f, 5f) * Mathf.Sign(newPlanet.transform.position.x));
            }
        }
        else if (moon.timeSinceGrappled > 3)
        {
            //will the next planet cross in to the path of the moon?
            moon.timeSinceGrappled = 0;
            float hitTime = (newPlanet.transform.position.y - moon.transform.position.y) / moon.velocity.y;
            newPlanet.transform.position = new Vector3(Mathf.Clamp(moon.transform.position.x + moon.velocity.x * hitTime, -spawnBounds, spawnBounds),
                                                        newPlanet.transform.position.y, 0);
        }

        // The gap is max(5 + size * 3, random 10 to 20 minus whole 500s of height). At height 1200
        // with size 2 this is 11 to 18, so gaps shrink with height down to the size floor.
        nextPlanetHeight += Mathf.Max(5 + newPlanet.Size * 3, UnityEngine.Random.Range(10f, 20f) - (int)nextPlanetHeight / 500);
        newPlanet.grappleCount = 0;
        newPlanet.index = totalGeneratedPanets++;
    }

    private IEnumerator SpawnDeathShards(Vector3 pos, Vector3 velocity, Color color)
    {
        // Starts the shards two physics steps back along the moon's velocity.
        pos = pos - velocity * Time.fixedDeltaTime * 2;

        //keep one of the shards to be the parent of all, so
        //there is only one material

        for (int i = 0; i < 75; i++)
        {
            MoonShard shard = shardsPool.GetFromPool(pos, transform) as MoonShard;
            shard.Init(velocity, 0.125f);

            // The first shard's material is cached and recoloured; every shard then shares it
            // through sharedMaterial.
            if (i == 0)
            {
                if (shardMaterial == null)
                {
                    shardMaterial = shard.renderer.material;
                }

                shardMaterial.color = color;
            }

            shard.renderer.sharedMaterial = shardMaterial;

            if (i % 25 == 0)
                yield return 0;
        }
    }
}
