/*
 * Drives the level through the same typed lines a player would send to Level.Frame, then reads the
 * results back from components, the Level statics and the captured console output. Each test
 * starts from a freshly loaded level, with one empty frame already run so every behaviour has had
 * Start. Because each frame is 0.1 s, the delayed effects (reload, enemy removal) are checked by
 * counting frames around the point where they fall due.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// One class: the engine's state is shared, so the tests run one after another.
public class LevelTests
{
    readonly StringWriter speaker = new();

    public LevelTests()
    {
        // Sound is only printed, so capturing the console lets tests check which clips played.
        Console.SetOut(speaker);
        Level.Load();
        // This empty frame runs Start everywhere, which is when the music begins.
        Level.Frame("");
    }

    static T Player<T>() => Level.player.GetComponent<T>();

    /// <summary>
    /// The music counts as on only while the manager's AudioSource is playing.
    /// </summary>
    static bool Music => AudioManager.Instance.GetComponent<AudioSource>().isPlaying;

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Level.Frame("");
    }

    [Fact]
    public void MusicStartsAndTheFirstManagerOutlivesAReload()
    {
        var first = AudioManager.Instance;
        Assert.True(Music);
        Player<PlayerController>().GameOver();
        Assert.Same(first, AudioManager.Instance);
        // The sound object that the reload built no longer counts as live, while Instance is still
        // the first manager.
        Assert.True(Level.sound == null);
    }

    [Fact]
    public void RunningMovesFlipsAndSetsRun()
    {
        Level.Frame("d");
        Assert.True(Player<SpriteRenderer>().flipX);
        Level.Frame("a");
        Level.Frame("a");
        // The three frames net one step to the left, +s − s − s, and -0.1 after 0.1 s steps means
        // one unit per second.
        Assert.Equal(-0.1, Level.player.transform.position.x, 3);
        Assert.False(Player<SpriteRenderer>().flipX);
        Assert.True(Player<Animator>().GetBool("run"));
        Level.Frame("");
        Assert.False(Player<Animator>().GetBool("run"));
    }

    [Fact]
    public void JumpingOnlyFromTheGround()
    {
        foreach (var line in new[] { "land", "w", "air", "w" }) Level.Frame(line);
        Assert.True(Player<Animator>().GetBool("jump"));
        // Splitting on the marker gives two parts only when it occurs once, so the jump attempted
        // in the air played nothing.
        Assert.Equal(2, speaker.ToString().Split("[sound] jump").Length);
        Level.Frame("land");
        Assert.False(Player<Animator>().GetBool("jump"));
    }

    [Fact]
    public void RunningIntoTheEnemyKillsAndReloadsAfterASecond()
    {
        var dead = Level.player;
        Level.Frame("hit");
        Assert.True(Player<Animator>().GetBool("die"));
        Assert.False(Music);
        Assert.Contains("[sound] death", speaker.ToString());
        // The collider is gone in the same frame, so later contacts with the dead player send
        // nothing.
        Assert.Null(Player<CapsuleCollider2D>());
        // The hit frame plus eight more leaves 0.8 s elapsed after it; the two frames after that
        // reach the one-second delay and the reload replaces the player.
        Frames(8);
        Assert.Same(dead, Level.player);
        Frames(2);
        Assert.True(dead == null);
        Assert.True(Music);
    }

    [Fact]
    public void FishFreesTheBodyAndIsEaten()
    {
        Level.Frame("fish");
        Assert.Equal(RigidbodyConstraints2D.None, Player<Rigidbody2D>().constraints);
        Assert.True(Level.fish == null);
    }

    [Fact]
    public void CheckpointShowsAndHidesThePanel()
    {
        Level.Frame("check");
        Assert.True(Player<PlayerController>().inputPanel.activeSelf);
        Level.Frame("leave");
        Assert.False(Player<PlayerController>().inputPanel.activeSelf);
    }

    [Theory]
    [InlineData("")]
    [InlineData("aaaaaaaaaaaaaaaaaaaaaaaaaa")]
    public void WrongPasswordShowsTheIncorrectMessage(string password)
    {
        Level.Frame("check");
        Level.Frame("type " + password);
        Assert.True(Player<PlayerController>().incorrectMessageUI.activeSelf);
        Assert.False(Player<PlayerController>().correctMessageUI.activeSelf);
    }

    [Fact]
    public void EscapeQuits()
    {
        Level.Frame("esc");
        Assert.True(Level.quit);
    }

    [Fact]
    public void EnemyPatrolsAndTurnsAtABump()
    {
        var sprite = Level.enemy.GetComponent<SpriteRenderer>();
        Frames(6);
        // After six frames the enemy has moved past 3.5 from its start at 3 and is facing flipped;
        // the next frame turns it back.
        Assert.True(Level.enemy.transform.position.x > 3.5f && sprite.flipX);
        Level.Frame("");
        Assert.False(sprite.flipX);
        Level.Frame("bump");
        Assert.True(sprite.flipX);
    }

    [Fact]
    public void StompKillsTheEnemy()
    {
        var enemy = Level.enemy;
        Level.Frame("stomp");
        Assert.True(enemy.GetComponent<Animator>().GetBool("die"));
        Assert.Contains("[sound] stomp", speaker.ToString());
        Assert.Null(enemy.GetComponent<BoxCollider2D>());
        Assert.Null(enemy.GetComponent<Rigidbody2D>());
        // Removal falls due between the fifth and sixth frame after the stomp, so the enemy is
        // still live here and gone one frame later.
        Frames(5);
        Assert.True(enemy != null);
        Level.Frame("");
        Assert.True(enemy == null);
    }
}
