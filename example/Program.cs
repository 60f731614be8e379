// The host's part: builds the bonk level and plays it. The player draws the hammer, bonks the quest NPC,
// carries it to the trash and wins; the game logs as it goes.
using UnityEngine;

Host.Reset();
BonkLevel level = new BonkLevel(feedbacks: false);
Host.Step();

level.Swing();

level.MovePlayer(new Vector3(0, 0, 6));
Host.Run(2f);
