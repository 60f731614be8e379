/*
 * Tests for the hammer hand and for eliminating NPCs, each on a level built by BonkLevel. Inputs
 * go in two ways: after BonkLevel.Press the effect is checked at once, while Host.Press is
 * followed by Host.Step before the check.
 */
using UnityEngine;
using Xunit;
using static BonkieController;

public class BonkTests : HostTest
{
    [Fact]
    public void HandDrawsSwingsAndToggles()
    {
        var level = new BonkLevel();
        level.npc.transform.position = new Vector3(5, 0, 0);
        int hammerEquipped = 0;
        level.hand.OnHammerEquipped.AddListener(() => hammerEquipped++);
        Host.Step();
        Assert.Equal(BonkieHandState.HandEmpty, level.hand.CurrentHandState);
        Assert.Equal("hand", level.handImage.sprite.name);

        BonkLevel.Press("Fire1");
        Assert.Equal(BonkieHandState.HoldingHammer, level.hand.CurrentHandState);
        Assert.Equal("hammer", level.handImage.sprite.name);

        Host.Press("Fire1");
        Host.Step();
        // The swing shows frame swing 0 and plays the swing sound at once, then swing 1 at 0.1 s.
        // The hammer collider is on only around 0.1 s. By 0.4 s the hand holds the hammer again,
        // raising OnHammerEquipped a second time.
        Assert.Equal(BonkieHandState.Bonking, level.hand.CurrentHandState);
        Assert.Equal("swing 0", level.handImage.sprite.name);
        Assert.Equal(new[] { level.swingSound }, level.audio.playedOneShots);
        Host.Run(0.1f);
        Assert.Equal("swing 1", level.handImage.sprite.name);
        Assert.True(level.hammer.enabled);
        Host.Run(0.1f);
        Assert.False(level.hammer.enabled);
        Host.Run(0.2f);
        Assert.Equal(BonkieHandState.HoldingHammer, level.hand.CurrentHandState);
        Assert.Equal(2, hammerEquipped);

        BonkLevel.Press("Inventory");
        Assert.Equal(BonkieHandState.HandEmpty, level.hand.CurrentHandState);
        BonkLevel.Press("Inventory");
        Assert.Equal(BonkieHandState.HoldingHammer, level.hand.CurrentHandState);
    }

    [Fact]
    public void HammerEliminatesNPCInPlaceOnce()
    {
        var level = new BonkLevel(questNPC: false);
        int eliminated = 0;
        level.npc.EliminatedEvent.AddListener(() => eliminated++);
        level.police.CallThePolice(level.npc.gameObject);
        level.Swing();
        BonkLevel.Press("Fire1");
        Host.Run(0.5f);

        // There is one elimination despite both the swing and the extra press. The NPC moves to
        // layer 10 and plays Dead, and the police call it made is cancelled, hiding the timer.
        Assert.True(level.npc.eliminated);
        Assert.Equal(1, eliminated);
        Assert.Equal(10, level.npc.gameObject.layer);
        Assert.True(level.npc.GetComponentInChildren<Animator>().GetBool("Dead"));
        Assert.False(level.timerText.gameObject.activeSelf);
    }

    [Fact]
    public void CarriedNPCIsEliminatedAtTheTrash()
    {
        var level = new BonkLevel(questNPC: false);
        Host.Step();
        level.npc.getTrashed = true;
        level.Swing();
        Assert.Equal(BonkieHandState.HoldingTrash, level.hand.CurrentHandState);
        Assert.Same(level.npc, level.hand.heldNPC);
        // With getTrashed set, the swing carries the NPC: it is deactivated and held but not yet
        // eliminated. Moving the player to (0,0,6) reaches the trash, which eliminates the NPC and
        // empties the hand.
        Assert.False(level.npc.gameObject.activeSelf || level.npc.eliminated);

        level.MovePlayer(new Vector3(0, 0, 6));
        Assert.True(level.npc.eliminated);
        Assert.Null(level.hand.heldNPC);
        Assert.Equal(BonkieHandState.HandEmpty, level.hand.CurrentHandState);
        Assert.Equal(1, level.trashFeedback.playCount);
    }

    [Fact]
    public void EliminatingEveryQuestNPCWinsTheContract()
    {
        var level = new BonkLevel();
        int won = 0;
        level.tracker.OnAllTargetsEliminated.AddListener(() => won++);
        level.police.CallThePolice(level.npc.gameObject);
        level.Swing();
        Assert.Same(level.npc, level.hand.heldNPC);
        level.MovePlayer(new Vector3(0, 0, 6));

        // Winning disables the police object and the player and plays the win feedback once. After
        // 2 s the win UI is nearly opaque and the cursor is visible and free. A police call after
        // the win shows no timer.
        Assert.False(level.police.gameObject.activeSelf);
        Assert.False(level.player.enabled);
        Assert.Equal(1, level.winFeedback.playCount);
        Assert.Equal(1, won);
        Host.Run(2f);
        Assert.True(level.winUI.gameObject.activeSelf && level.winUI.alpha > 0.9f);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        level.police.CallThePolice(level.player.gameObject);
        Assert.False(level.timerText.gameObject.activeSelf);
    }
}
