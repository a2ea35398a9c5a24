/*
 * Counts kills made within 2.5 seconds of each other as a combo. Each AddCivilian restarts the
 * window, raises the count, dispatches a ComboEvent and records level stats when the count reaches
 * 2, 6 or 9. Update runs the countdown and, once it expires, saves the best count and resets. A
 * half-second coroutine reads the latest count to play the matching message and sound.
 */
using System.Collections;
using System.Collections.Generic;

using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

using UnityEngine;

public class ComboManagerBehaviour : MonoBehaviour
{
	public static ComboManagerBehaviour instance;

	private float comboIntervalSecs;

	private float comboIntervalMax = 2.5f;

	private ComboEvent comboEvent = new ComboEvent();

	private bool timerActive;

	public int comboAmount;

	public int bestComboAmount;

	private MovieClip combo_2_mc;
	private MovieClip combo_3_mc;
	private MovieClip combo_4_mc;

	public int nextComboAmount;

	public void Awake()
	{
		instance = this;
		combo_2_mc = new MovieClip(GameConstants.KILL_MSG_X2);

		// The coroutine sees only the value present at each tick, so a count that passes 2 and
		// reaches 3 between ticks shows no x2 message.
		StartCoroutine(CoNiceComboDisplay());
	}

	IEnumerator CoNiceComboDisplay()
	{
		WaitForSeconds wait = new WaitForSeconds(0.5f);

		while (true)
		{
			yield return wait;

			if (nextComboAmount == 2)
			{
				HUD.instance.addEventMessageAnim(GameConstants.KILL_MSG_X2, 3f);
				GameSoundManager.instance.playSfx(SfxConstants.SFX_CONFIRM_COMBO_X_2);
			}
			else if (nextComboAmount == 6)
			{
				HUD.instance.addEventMessageAnim(GameConstants.KILL_MSG_X3, 3f);
				GameSoundManager.instance.playSfx(SfxConstants.SFX_CONFIRM_COMBO_X_3);
			}
			else if (nextComboAmount == 9)
			{
				HUD.instance.addEventMessageAnim(GameConstants.KILL_MSG_X4, 3f);
				GameSoundManager.instance.playSfx(SfxConstants.SFX_CONFIRM_COMBO_X_4);
			}

			// Clearing after each tick makes every message play once per combo step.
			nextComboAmount = 0;
		}
	}

	public void AddCivilian()
	{
		LevelStatsVO levelStats = HUD.instance.m_LevelStats;

		if (!timerActive)
		{
			// Both branches refill the window and add one; the first kill also starts the
			// countdown.
			comboIntervalSecs = comboIntervalMax;
			timerActive = true;
			comboAmount++;
		}
		else
		{
			comboIntervalSecs = comboIntervalMax;
			comboAmount++;
		}

		if (SnakeController.instance)
		{
			comboEvent.comboCount = comboAmount;
			SnakeController.instance.eventDispatcher.dispatchEvent(comboEvent);
		}

		if (comboAmount == 2)
		{
			levelStats.lastX2Combos++;
		}
		else if (comboAmount == 6)
		{
			levelStats.lastX3Combos++;
		}
		else if (comboAmount == 9)
		{
			levelStats.lastX4Combos++;
		}

		nextComboAmount = comboAmount;
		// The running count is added on every kill, so a three-kill chain adds 1+2+3 = 6 to
		// totalCombos.
		levelStats.totalCombos += comboAmount;
	}

	void Update()
	{
		// The interval starts at zero, so reset also runs every idle frame, which is harmless
		// because the count is already zero; a chain of 4 left for 2.5 seconds records 4 as best.
		if (comboIntervalSecs <= 0.0f)
		{
			reset();
		}

		if (timerActive && comboIntervalSecs > 0.0f)
		{
			comboIntervalSecs -= Time.deltaTime;
		}
	}

	void reset()
	{
		if (comboAmount > bestComboAmount)
		{
			bestComboAmount = comboAmount;
		}

		comboAmount = 0;

		timerActive = false;
	}
}
