using System;
using UnityEngine;

/// <summary>
/// Brings the tank's parts one by one, each in GameController.TimeCraneMove, then sends the tank
/// off and, after TimeTankMove, ends the cycle through OnSteelBrickDone.
/// </summary>
public class Crane : MonoBehaviour {
	public enum TankPart {
		BottomDesc,
		Tower
	}

	public Animator animator;

	protected int _part = -1;
	protected float _time;

	public void StartAnim(TankPart part) {
		_part = (int)part;

		_time = 0;

		animator.SetTrigger(part.ToString());
	}

	protected void Update() {
		if (_part < 0)
			return;

		GameController game = GameController.Instance;

		int partCount = Enum.GetValues(typeof(TankPart)).Length;

		_time += Time.deltaTime;

		if (_part < partCount) {
			if (_time >= game.TimeCraneMove) {
				_time = 0;

				_part++;

				if (_part < partCount)
					animator.SetTrigger(((TankPart)_part).ToString());
				else
					game.tankAnim.SetTrigger(game.move);
			}
		}
		else if (_time >= game.TimeTankMove) {
			_part = -1;

			game.OnSteelBrickDone();
		}
	}
}
