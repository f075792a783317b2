// The start: does the engine's part as host on the stand-in. Builds level 0 as its scene holds it
// (blank art and sounds), turns typed words into touches and runs frames.
using System;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// One frame is 1/60 s, so Frames(60) advances one second of game time.
    /// </summary>
    private const float FrameTime = 1.0f / 60.0f;
    // How long the start animation plays before its event.
    private const float StartAnimLength = 1.0f;
    /// <summary>
    /// Time the camera's Animator has stayed enabled. Any frame in which it is disabled sets this
    /// back to zero, and Start also resets it for a new level.
    /// </summary>
    private static float s_animTime;

    /// <summary>
    /// Looked up anew on each use, so after a level load it gives the Character on the new camera.
    /// </summary>
    public static Character Player => Camera.main.GetComponent<Character>();

    public static void Main()
    {
        Start();

        for (string line; (line = Console.ReadLine()) != null; )
        {
            foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // Indexes 0 to 2 are menu buttons in m_btnRcs order, 3 and 4 are the two steering
                // sides, and any other word gives -1.
                int i = Array.IndexOf(new[] { "start", "apps", "board", "left", "right" }, word);

                // This catches "left" (3) and "right" (4); Steer(true) means left.
                if (i > 2)
                {
                    Steer(i == 3);
                }
                else if (i >= 0)
                {
                    Press(i);
                }
                else if (int.TryParse(word, out i))
                {
                    Frames(i);
                }

                TreeDeath tree = NextTree();
                // "at" is the next tree's z minus the player's z, so a tree 12.5 units ahead
                // prints "at 12.5".
                Console.WriteLine("score {0} speed {1} lane {2} next {3} at {4:0.0} over {5}", Player.m_currentScore, Player.m_obsCreator.m_moveSpeed, LaneOf(Player),
                    tree.m_isEnding ? "ending" : "lane " + LaneOf(tree), tree.transform.position.z - Player.transform.position.z, Player.GameOver());
            }
        }
    }

    public static void Start()
    {
        Screen.width = 720;
        Screen.height = 1280;
        Application.levels = new Action[] { BuildLevel0 };
        // LoadLevel only marks level 0. The level is built, and its scripts get Awake, Start,
        // Update and OnGUI, inside the RunFrame that Frames(1) makes below.
        Application.LoadLevel(0);
        s_animTime = 0.0f;
        Frames(1);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            Application.RunFrame(FrameTime);
            // Fetched after each RunFrame because that frame may have loaded a level with a new
            // camera.
            Animator anim = Camera.main.GetComponent<Animator>();
            s_animTime = anim.enabled ? s_animTime + FrameTime : 0.0f;

            // Once the time reaches the length, the message goes out every frame until the
            // Animator is disabled; the next frame after that resets the time.
            if (s_animTime >= StartAnimLength)
            {
                anim.gameObject.SendMessage("StartAnimFinished");
            }
        }
    }

    public static void Touch(float x, float y)
    {
        // The touch lasts only for the next frame, because RunFrame clears Input.touches at its
        // end. Its phase is the default, Began.
        Input.touches = new[] { new Touch { position = new Vector2(x, y) } };
        Frames(1);
    }

    /// <summary>
    /// Left touches x 0 and right touches x Screen.width, both at the bottom edge.
    /// </summary>
    public static void Steer(bool left) => Touch(left ? 0.0f : Screen.width, 0.0f);

    // Touches the centre of menu button i, mapped as by Character's GUI matrix.
    public static void Press(int i)
    {
        Rect r = Player.m_btnRcs[i];
        // Rect positions are offsets from the screen centre in a 640-wide layout. They are scaled
        // by width/640 and flipped in y because touches count from the bottom. At 720×1280, k is
        // 1.125, and rect 0 (0, 100, 300, 120) gives a touch at (528.75, 460).
        float k = Screen.width / 640.0f;
        Touch(Screen.width * 0.5f + (r.x + r.width * 0.5f) * k, Screen.height * 0.5f - (r.y + r.height * 0.5f) * k);
    }

    // The lane, -1, 0 or 1, of the player or a tree.
    public static int LaneOf(Component c) => (int)Math.Round((c is Character ? c.transform.position.x : c.collider.center.x) / 1.75f);

    // The nearest row still with its TreeDeath: a tree passed loses it.
    public static TreeDeath NextTree()
    {
        Transform rows = Player.m_obsCreator.m_parent;
        TreeDeath tree = null;

        // Walking the children from last to first and keeping each hit leaves the earliest child
        // that has a TreeDeath, or null if none has one.
        for (int i = rows.childCount - 1; i >= 0; --i)
        {
            tree = rows.GetChild(i).GetComponent<TreeDeath>() ?? tree;
        }

        return tree;
    }

    private static void BuildLevel0()
    {
        // Empty rows -1, 0 and 1 come before those that ObstaclesCreator lays from 2 on.
        GameObject obstacles = new GameObject("Obstacles");
        // The spacing of 10 equals the m_zOffset set below.
        Child("Row", obstacles, -10.0f);
        Child("Row", obstacles, 0.0f);
        Child("Row", obstacles, 10.0f);

        GameObject grounds = new GameObject("Grounds");
        // Three ground tiles 96 apart, at z 0, 96 and 192.
        grounds.AddComponent<Ground>().m_groundObjs = new[] { Child("Ground", grounds, 0.0f).transform, Child("Ground", grounds, 96.0f).transform, Child("Ground", grounds, 192.0f).transform };
        grounds.AddComponent<Renderer>();
        TextureAnimator scroll = grounds.AddComponent<TextureAnimator>();
        scroll.m_offset = new Vector2(0.0f, 1.0f);
        scroll.m_speed = 0.5f;

        // The tests expect the music to return to this volume of 0.3 after a game over.
        new GameObject("BackgroundSound").AddComponent<AudioSource>().volume = 0.3f;

        ObstaclesCreator creator = new GameObject("ObstaclesCreator").AddComponent<ObstaclesCreator>();
        creator.m_obstacles = new[] { Obstacle(-1, 1.5f), Obstacle(0, 1.5f), Obstacle(1, 1.5f) };
        // The ending prefab is a 5-wide box in lane 0, so it is named Ending and flagged with
        // m_isEnding.
        TreeDeath ending = (creator.m_endingPrefab = Obstacle(0, 5.0f)).GetComponent<TreeDeath>();
        ending.m_isEnding = true;
        ending.m_endingClip = new AudioClip { name = "Ending" };
        creator.m_parent = obstacles.transform;
        creator.m_groundsParent = grounds.transform;
        creator.m_zOffset = 10.0f;

        GameObject hud = new GameObject("HUD");
        // The HUD starts inactive; Job01 checks that it stays so until Start is pressed.
        hud.SetActive(false);

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        // Disabled at the start, so Frames counts no animation time until something enables it.
        camera.AddComponent<Animator>().enabled = false;
        Character player = camera.AddComponent<Character>();
        player.m_moveClips = new[] { new AudioClip { name = "MoveLeft" }, new AudioClip { name = "MoveRight" } };
        player.m_deathClip = new AudioClip { name = "Death" };
        player.m_obsCreator = creator;
        // Start, More Apps, Leaderboard, Retry; rectangles by their centres.
        player.m_btnTxts = new[] { new Texture(), new Texture(), new Texture(), new Texture() };
        player.m_btnRcs = new[] { new Rect(0.0f, 100.0f, 300.0f, 120.0f), new Rect(-160.0f, 300.0f, 240.0f, 100.0f), new Rect(160.0f, 300.0f, 240.0f, 100.0f) };
        player.m_gameHud = hud;
        player.m_scoreTxt = Child("Score", hud, 0.0f).AddComponent<GUIText>();
        player.m_endTile = Child("EndTile", hud, 0.0f).AddComponent<GUITexture>();
        player.m_minMaxVals = new Vector2(0.1f, 0.9f);
        player.m_maxScore = 10.0f;
        player.m_tapBtns = new[] { Child("TapLeft", hud, 0.0f).AddComponent<GUITexture>(), Child("TapRight", hud, 0.0f).AddComponent<GUITexture>() };
    }

    private static GameObject Child(string name, GameObject parent, float z)
    {
        GameObject child = new GameObject(name);
        // The parent is set before localPosition so that z is taken relative to the parent.
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3(0.0f, 0.0f, z);
        return child;
    }

    // A prefab, out of play: a box of that width at the lane's point of the camera's circle.
    private static GameObject Obstacle(int lane, float width)
    {
        GameObject prefab = new GameObject(width > 2.0f ? "Ending" : "Tree");
        // Being inactive, the prefab's scripts are skipped by the stub's Awake, Start, Update and
        // OnGUI passes, and Find skips it too. Instantiate makes the copy active.
        prefab.SetActive(false);
        prefab.AddComponent<TreeDeath>();
        Collider box = prefab.AddComponent<Collider>();
        // Centres sit on a circle of radius 2.5 at 45° steps. Lane -1 gives x ≈ -1.77, y ≈ 1.77,
        // and lane 0 gives (0, 2.5). LaneOf divides x by 1.75, so -1.77 rounds to lane -1.
        box.center = new Vector3(2.5f * Mathf.Sin(lane * 45.0f * Mathf.Deg2Rad), 2.5f * Mathf.Cos(lane * 45.0f * Mathf.Deg2Rad));
        box.size = new Vector3(width, 1.5f, 2.0f);
        return prefab;
    }
}
