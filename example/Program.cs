// The host's part: builds the bonk level and plays it. The NPC calls the police, the player draws the
// hammer, bonks the NPC, carries it to the trash and wins.
using UnityEngine;

Host.Reset();
BonkLevel level = new BonkLevel(feedbacks: false);
Host.Step();

level.police.CallThePolice(level.npc.gameObject);
Host.Run(1f);
Debug.Log("Police arrive in " + level.timerText.text + " s.");

BonkLevel.Press("Fire1");
Debug.Log("Hand: " + level.hand.CurrentHandState);
BonkLevel.Press("Fire1");
Host.Run(0.5f);
Debug.Log("Hand: " + level.hand.CurrentHandState + ", carrying " + level.hand.heldNPC.name);

level.MovePlayer(new Vector3(0, 0, 6));
Host.Run(2f);
