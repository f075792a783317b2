/*
 * Drives the player, which sits on the main camera. A tap on the left or right half of the screen
 * steps a target angle by m_rotAngle, clamped to ±m_rotAngle, and each frame the position and roll
 * ease toward it along a circle of radius m_moveRadius. Play starts from the start button, or
 * straight from Awake after a scene reload, by enabling the Animator; StartAnimFinished then turns
 * on ObstaclesCreator movement and periodic acceleration. TreeDeath raises m_currentScore and
 * calls ActivateGameOver, which freezes Update, saves and reports the best score, requests an
 * interstitial and makes OnGUI show the restart button.
 */
using UnityEngine;

public class Character : MonoBehaviour
{

    /// <summary>
    /// Update places the character at (r·sin a, r·cos a), so angle 0 is straight above the circle's
    /// centre.
    /// </summary>
    public float m_moveRadius = 2.5f;
    /// <summary>
    /// Factor per second for both the rotation and angle lerps: at 5 and 60 fps each frame closes
    /// about 5/60 ≈ 8% of the remaining gap.
    /// </summary>
    public float m_dstLerpSpeed = 5.0f;
    /// <summary>
    /// Both the size of one tap step and the clamp on the target, so with 45 the only targets are
    /// -45, 0 and 45.
    /// </summary>
    public float m_rotAngle = 45.0f;

    private float m_initialAngle = 7.0f;
    /// <summary>
    /// Target angle set by Move; m_currAngle eases toward it in Update.
    /// </summary>
    private float m_dstAngle;
    private float m_currAngle;

    public float m_accelerateTime = 1.0f;
    public float m_accelerateDelta = 1.0f;
    public float m_maxSpeed = 50.0f;
    public AudioClip[] m_moveClips;
    public AudioClip m_deathClip;
    public ObstaclesCreator m_obsCreator;

    private bool m_isGameOver = false;
    public int m_currentScore;
    public GUIStyle m_scoreStyle;

    /// <summary>
    /// Static, so it survives Application.LoadLevel; from the second Awake on, the start screen is
    /// skipped.
    /// </summary>
    private static int s_launchCount = 0;
    /// <summary>
    /// True from pressing start (or a reload) until StartAnimFinished, which keeps the start
    /// buttons hidden during the intro animation.
    /// </summary>
    private static bool s_startGame = false;
    // Start button textures, More Apps textures
    public Texture[] m_btnTxts;
    // Start button rectangle, More Apps rectangle
    public Rect[] m_btnRcs;
    private GUIStyle m_emptyStyle;

    public GameObject m_gameHud;
    public GUIText m_scoreTxt;
    public GUITexture m_endTile;
    
    /// <summary>
    /// Local y of the end tile at score 0 (x) and at score m_maxScore (y).
    /// </summary>
    public Vector2 m_minMaxVals;
    /// <summary>
    /// ObstaclesCreator also uses this to decide when to place the ending obstacle.
    /// </summary>
    public float m_maxScore;

    public GUITexture[] m_tapBtns;
    
    private float m_tapAnimSpeed = 0.35f;

    private static string s_leaderboardId = "LEADERBOARD_ID";
    private static string s_mopubFsId = "MOPUB_AD_UNIT_ID";

    void Awake()
    {
        // Same start sequence as the start button in OnGUI, run here because the scene was
        // reloaded from the game-over button.
        if (s_launchCount > 0)
        {
            s_startGame = true;
            GetComponent<Animator>().enabled = true;
            m_gameHud.SetActive(true);
            InvokeRepeating("TapBtnsAnim", m_tapAnimSpeed, m_tapAnimSpeed);
        }

        s_launchCount++;

        Application.targetFrameRate = 60;
    }

	// Use this for initialization
	void Start () 
    {
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();

        if (!Social.localUser.authenticated)
        {
           Social.localUser.Authenticate((bool success) =>
           {  Debug.Log("Authenticate result: " + success); });
        }

        m_currAngle = 0.0f;
        m_dstAngle = 0.0f;
        m_isGameOver = false;

        m_currentScore = 0;

        // Rects are authored by their centre; subtracting half the size turns them into the
        // top-left form GUI uses. Each call shifts them again, so this must run only once per
        // load.
        for (int i = 0; i < m_btnRcs.Length; ++i)
        {
            m_btnRcs[i].x -= m_btnRcs[i].width * 0.5f;
            m_btnRcs[i].y -= m_btnRcs[i].height * 0.5f;
        }

        m_emptyStyle = new GUIStyle();
	}

    /// <summary>
    /// Repeats every m_accelerateTime seconds after StartAnimFinished. With speed 20, delta 1 and
    /// cap 50, the cap is reached after 30 calls; the background volume rises 0.1 per call up to
    /// 0.8. After game over the next call cancels the repetition instead.
    /// </summary>
    void Accelerate()
    {
        if (m_isGameOver)
        {
            CancelInvoke("Accelerate");
        }
        else
        {
            m_obsCreator.m_moveSpeed += m_accelerateDelta;

            if (m_obsCreator.m_moveSpeed >= m_maxSpeed)
            {
                m_obsCreator.m_moveSpeed = m_maxSpeed;
            }

            AudioSource bgAudioSrc = GameObject.Find("BackgroundSound").audio;
            bgAudioSrc.volume += 0.1f;

            if (bgAudioSrc.volume > 0.8f)
            {
                bgAudioSrc.volume = 0.8f;
            }
        }
    }

	// Update is called once per frame
	void Update () 
    {
        if (m_isGameOver)
        {
            return;
        }

        if (!m_obsCreator.m_enableMovement)
        {
            return;
        }

        // Only the first touch, and only when it begins, so holding a finger does not repeat the
        // move.
        if (Input.touchCount > 0)
        {
            Touch finger0 = Input.touches[0];

            if (finger0.phase == TouchPhase.Began)
            {
                bool left = finger0.position.x <= (Screen.width * 0.5f);
                Move(left);
            }
        }

        //// Update Position
        Vector3 tmpPos = transform.localPosition;
        // Example: angle 45, radius 2.5 gives x ≈ 1.77, y ≈ 1.77.
        tmpPos.x = m_moveRadius * Mathf.Sin(Mathf.Deg2Rad * m_currAngle);
        tmpPos.y = m_moveRadius * Mathf.Cos(Mathf.Deg2Rad * m_currAngle);
        transform.localPosition = tmpPos;

        Quaternion dstRot = transform.localRotation;
        // Roll is the negated target angle, so the character leans toward the side it is moving
        // to.
        dstRot.eulerAngles = new Vector3(m_initialAngle, 0.0f, -m_dstAngle);
        transform.localRotation = Quaternion.Lerp(transform.localRotation, dstRot, m_dstLerpSpeed * Time.deltaTime);
        
        // Exponential approach: the gap shrinks each frame but never closes exactly.
        m_currAngle = Mathf.Lerp(m_currAngle, m_dstAngle, m_dstLerpSpeed * Time.deltaTime);
         
        // Print score
        m_scoreTxt.text = m_currentScore.ToString();

        // Move the end tile
        tmpPos = m_endTile.transform.localPosition;
        // Example: m_minMaxVals (0, 10), m_maxScore 100, score 25 gives y = 2.5. m_maxScore is a
        // float, so the division is not truncated.
        tmpPos.y = m_minMaxVals.x + (m_minMaxVals.y - m_minMaxVals.x) * (m_currentScore / m_maxScore);
        m_endTile.transform.localPosition = tmpPos;
    }

    void OnGUI()
    {
        // Button layout uses a 640-wide reference; both axes get the width factor so proportions
        // hold, and the origin moves to the screen centre, so rects are relative to the centre.
        float screenCoefficientW = Screen.width / 640.0f;

        GUI.matrix = Matrix4x4.TRS(new Vector3(Screen.width * 0.5f,
                                0.5f * Screen.height),
                                Quaternion.identity, // This is quaternion representation of no rotation, no offset
                                new Vector3(screenCoefficientW, screenCoefficientW, 1.0f));

        // Draw button
        if ((!s_startGame && !m_obsCreator.m_enableMovement) ||
            m_isGameOver)
        {
            // The last texture is not its own button: it is the restart image swapped into slot 0
            // after game over. So there is one button fewer than textures, and each needs a
            // matching rect.
            for (int i = 0; i < (m_btnTxts.Length - 1); ++i)
            {  
                Texture curTxt = m_btnTxts[i];

                if (i == 0 && m_isGameOver)
                {
                    curTxt = m_btnTxts[m_btnTxts.Length - 1];
                }

                // The invisible RepeatButton is only a hit area; the texture is drawn after it.
                // The action runs only when the current event has been marked Used, while the
                // other passes that report the button as held tint it to 70% alpha.
                if (GUI.RepeatButton(m_btnRcs[i], string.Empty, m_emptyStyle))
                {
                    if (Event.current.type == EventType.Used)
                    {
                        switch (i)
                        {
                            case 0:
                                {
                                    if (m_isGameOver)
                                    {
                                        // After the reload s_launchCount is above zero, so Awake
                                        // starts the game without the start screen.
                                        Application.LoadLevel(0);
                                    }
                                    else
                                    {
                                        s_startGame = true;
                                        GetComponent<Animator>().enabled = true;
                                        m_gameHud.SetActive(true);

                                        InvokeRepeating("TapBtnsAnim", m_tapAnimSpeed, m_tapAnimSpeed);
                                    }
                                }
                                break;

                            case 1:
                                {
                                    NativePlugin.NativeWrapper().ShowMoreApps();
                                }
                                break;

                            case 2:
                                {
                                    ((GooglePlayGames.PlayGamesPlatform)Social.Active).ShowLeaderboardUI(s_leaderboardId);
                                }
                                break;
                        }
                    }
                    else
                    {
                        GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.7f);
                    }
                }

                GUI.DrawTexture(m_btnRcs[i], curTxt);
                // Reset the tint so it does not carry over to the next button.
                GUI.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Disables the Animator, enables obstacle scrolling, clears s_startGame and begins the
    /// repeating Accelerate calls.
    /// </summary>
    void StartAnimFinished()
    {
        GetComponent<Animator>().enabled = false;

        m_obsCreator.m_enableMovement = true;
        s_startGame = false;

        InvokeRepeating("Accelerate", m_accelerateTime, m_accelerateTime);
    }

    /// <summary>
    /// Toggles each tap hint between 180 and 150 reference pixels, scaled by width/640, with the
    /// inset at minus half the size so it stays centred. At width 1280 the sizes are 360 and 300,
    /// with insets -180 and -150.
    /// </summary>
    void TapBtnsAnim()
    {
        float screenCoefficientW = Screen.width / 640.0f;

        int bigSize = (int)Mathf.Ceil(180.0f * screenCoefficientW);
        int smallSize = (int)Mathf.Ceil(150.0f * screenCoefficientW);
        for (int i = 0; i < m_tapBtns.Length; ++i)
        {
            Rect pxInset = m_tapBtns[i].pixelInset;

            if (m_tapBtns[i].pixelInset.width > smallSize)
            {
                pxInset.height = smallSize;
                pxInset.width = smallSize;

                pxInset.y = -smallSize / 2;
                pxInset.x = -smallSize / 2;
            }
            else
            {
                pxInset.height = bigSize;
                pxInset.width = bigSize;

                pxInset.y = -bigSize / 2;
                pxInset.x = -bigSize / 2;
            }

            m_tapBtns[i].pixelInset = pxInset;
        }
    }

    /// <summary>
    /// Runs on the first move and at game over; stops the pulse before disabling the hints.
    /// </summary>
    void HideTapBtns()
    {
        CancelInvoke("TapBtnsAnim");
        
        for (int i = 0; i < m_tapBtns.Length; ++i)
        {
            m_tapBtns[i].enabled = false;
        }
    }

    /// <summary>
    /// The flag is set first, so Update here, ObstaclesCreator and TreeDeath all stop at their next
    /// check. The saved and reported value is the best of the current and stored score. One event
    /// is logged per threshold reached: a score of 120 logs 50 and 100.
    /// </summary>
    public void ActivateGameOver()
    {
        m_isGameOver = true;

        audio.PlayOneShot(m_deathClip);
        GameObject.Find("BackgroundSound").audio.volume = 0.3f;

        int oldScore = PlayerPrefs.GetInt("OldScore", 0);
        int bestScore = Mathf.Max(m_currentScore, oldScore);

        PlayerPrefs.SetInt("OldScore", bestScore);

        if (Social.localUser.authenticated)
        {
            Social.ReportScore(bestScore, s_leaderboardId, (bool success) =>
            { Debug.Log("Report score: " + success); });
        }

        MoPubAndroid.requestInterstitalAd(s_mopubFsId);

        HideTapBtns();
        
        int[] rewardArr = { 50, 100, 200, 300 };

        for (int i = 0; i < rewardArr.Length; ++i)
        {
            if (m_currentScore >= rewardArr[i])
            {
                print(string.Format("Reached {0}", rewardArr[i]));

                Appboy.AppboyBinding.LogCustomEvent(string.Format("Reached {0}", rewardArr[i]));
            }
        }
    }

    /// <summary>
    /// Shows the loaded interstitial only while the game-over state holds.
    /// </summary>
    void AdDidFinishLoad()
    {
        if (m_isGameOver)
        {
            MoPubAndroid.showInterstitalAd();
        }
    }

    public bool GameOver()
    {
        return m_isGameOver;
    }

    void Move(bool left)
    {
        // The first move hides the tap hints.
        if (m_tapBtns[0].enabled)
        {
            HideTapBtns();
        }

        m_dstAngle += left ? -m_rotAngle : m_rotAngle;
        bool changeAudio = true;

        // A step past the limit is clamped and plays no sound. With 45: from 45 a right tap gives
        // 90, which is clamped back to 45 silently; from 0 a left tap gives -45 and plays clip 0.
        if (m_dstAngle < -m_rotAngle)
        {
            changeAudio = false;
            m_dstAngle = -m_rotAngle;
        }

        if (m_dstAngle > m_rotAngle)
        {
            changeAudio = false;
            m_dstAngle = m_rotAngle;
        }

        if (changeAudio)
        {
            audio.PlayOneShot(m_moveClips[left ? 0 : 1]);
        }
    }
}
