// The host: builds the level as the scene would and plays the engine from typed input,
// one line a frame (see README). Art and sound are blank placeholders.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Build reassigns these statics on every load, so Frame and the tests always reach the objects of
/// the current scene rather than those of a destroyed one.
/// </summary>
public static class Level
{
    public static GameObject sound, player, enemy;
    public static Collider2D ground, wall, fish, check, enemyBody, enemyTop, capsule;
    public static bool quit;

    static Level()
    {
        // LoadScene calls Build each time a scene loads, so a reload such as the one after the
        // player dies rebuilds every object and replaces these handles.
        SceneManager.builder = Build;
        // Application.Quit raises quitting, which sets quit; Main's read loop then stops after the
        // frame in which it happened.
        Application.quitting += () => quit = true;
    }

    // A new run starts from an empty scene.
    public static void Load()
    {
        // LoadScene spares kept objects, so Load destroys everything itself, kept or not, and a
        // new run never inherits a sound object from the last one; ToList copies the scene because
        // Destroy removes from that list.
        foreach (var g in Object.scene.ToList()) Object.Destroy(g);
        quit = false;
        SceneManager.LoadScene("Level");
    }

    static void Build(string scene)
    {
        sound = new GameObject();
        sound.AddComponent<AudioSource>();
        // These three names are what the speaker prints after "[sound] ", which the tests search
        // for.
        sound.AddComponent<AudioManager>().audioClips = new[] { "death", "jump", "stomp" }.Select(n => new AudioClip { name = n }).ToArray();
        new GameObject().AddComponent<KeyValidator>();

        ground = Place<BoxCollider2D>("Ground", 0);
        wall = Place<BoxCollider2D>("Wall", 5);
        fish = Place<BoxCollider2D>("fish", 1);
        check = Place<BoxCollider2D>("check", 2);
        // Being triggers, fish and check make Touch send OnTrigger messages rather than
        // OnCollision ones.
        fish.isTrigger = check.isTrigger = true;

        enemy = Place<Animator>("Enemy", 3).gameObject;
        enemy.AddComponent<SpriteRenderer>();
        enemy.AddComponent<Rigidbody2D>();
        enemyBody = enemy.AddComponent<BoxCollider2D>();
        enemyTop = enemy.AddComponent<BoxCollider2D>();
        // One solid and one trigger collider on the same enemy let "hit" and "stomp" arrive as
        // different messages: OnCollisionEnter2D for the body, OnTriggerEnter2D for the top.
        enemyTop.isTrigger = true;
        enemy.AddComponent<EnemyPatrol>();

        player = Place<Animator>("Player", 0).gameObject;
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        capsule = player.AddComponent<CapsuleCollider2D>();
        var controller = player.AddComponent<PlayerController>();
        controller.inputPanel = new GameObject();
        controller.inputField = new GameObject().AddComponent<TMP_InputField>();
        controller.correctMessageUI = new GameObject();
        controller.correctMessageText = controller.correctMessageUI.AddComponent<TMP_Text>();
        controller.incorrectMessageUI = new GameObject();
    }

    /// <summary>
    /// The tag is what the behaviours can compare against, and x is the only coordinate set; Place
    /// returns the requested component so the caller can keep building on its game object.
    /// </summary>
    static T Place<T>(string tag, float x) where T : Component, new()
    {
        var g = new GameObject { tag = tag };
        g.transform.position = new Vector3(x, 0, 0);
        return g.AddComponent<T>();
    }

    // What physics sends when two colliders meet or part: both sides hear it.
    static void Touch(Collider2D a, Collider2D b, string phase = "Enter")
    {
        // Object's == treats destroyed objects as null, so a collider already removed, such as the
        // capsule after death or an eaten fish, produces no message at all.
        if (a == null || b == null) return;
        // For example, "stomp" pairs capsule with the trigger enemyTop, so both sides get
        // OnTriggerEnter2D with the other collider, while "hit" gives each side OnCollisionEnter2D
        // with a Collision2D naming the other game object.
        bool trigger = a.isTrigger || b.isTrigger;
        foreach (var (self, other) in new[] { (a, b), (b, a) })
            self.gameObject.SendMessage((trigger ? "OnTrigger" : "OnCollision") + phase + "2D",
                trigger ? other : new Collision2D { gameObject = other.gameObject });
    }

    // One typed line: a frame's keys and contacts, then the frame.
    public static string Frame(string line)
    {
        // Every line sets the axis, so "a" gives -1 for one frame only and any other line returns
        // it to 0.
        Input.horizontal = line == "a" ? -1 : line == "d" ? 1 : 0;
        Input.pressed = line == "w" ? KeyCode.W : line == "esc" ? KeyCode.Escape : null;
        switch (line)
        {
            case "land": Touch(capsule, ground); break;
            case "air": Touch(capsule, ground, "Exit"); break;
            case "hit": Touch(capsule, enemyBody); break;
            case "stomp": Touch(capsule, enemyTop); break;
            case "bump": Touch(enemyBody, wall); break;
            case "fish": Touch(capsule, fish); break;
            case "check": Touch(capsule, check); break;
            case "leave": Touch(capsule, check, "Exit"); break;
        }
        var controller = player.GetComponent<PlayerController>();
        // Text after "type " counts only while the checkpoint panel is showing, and the controller
        // is looked up afresh because a reload replaces the player.
        if (line.StartsWith("type ") && controller.inputPanel.activeSelf)
        {
            controller.inputField.text = line.Substring(5);
            controller.VerifyPassword();
        }
        // Each frame is a tenth of a second, so ten typed lines make one second of Invoke or
        // Destroy delay.
        Engine.Frame(0.1f);
        return Status(controller);
    }

    static string Status(PlayerController c)
    {
        var a = player.GetComponent<Animator>();
        return $"player x={player.transform.position.x:0.00} run={a.GetBool("run")} jump={a.GetBool("jump")} die={a.GetBool("die")}"
            + $" flip={player.GetComponent<SpriteRenderer>().flipX} {player.GetComponent<Rigidbody2D>().constraints} panel={c.inputPanel.activeSelf}"
            + $" incorrect={c.incorrectMessageUI.activeSelf} correct={c.correctMessageUI.activeSelf} '{c.correctMessageText.text}' | enemy "
            + (enemy == null ? "gone" : $"x={enemy.transform.position.x:0.00} flip={enemy.GetComponent<SpriteRenderer>().flipX}");
    }

    static void Main()
    {
        Load();
        string line;
        while (!quit && (line = System.Console.ReadLine()) != null) System.Console.WriteLine(Frame(line));
    }
}
