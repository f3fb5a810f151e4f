/*
 * Drives the hero's rigidbody from FixedUpdate, which runs in three stages each physics step.
 * First it either pushes toward targetPos while SetTargetPos has armed the one-step accelerate
 * counter, or, once the hero is slow, pins targetPos to where it stands and pushes it around a
 * hover loop. Then it adds shake force while shakeDuration lasts. Last, for a captain, it turns
 * the hero's up axis toward its velocity. Start must cache the transform and rigidbody before
 * FixedUpdate runs, and callers must call SetTargetPos every step to keep steering.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Hero/Hero movement")]

public class HeroMovement : MonoBehaviour
{
	public float acceleration;
	public float maxSpeed;

	[HideInInspector]
	public float maxSpeedSq;

	public float floatingRadius;
	public float floatingSpeed;

	// Shaking variables

	[HideInInspector]
	public float shakeDuration;
	[HideInInspector]
	public float shakeRadiusX;
	[HideInInspector]
	public float shakeRadiusY;
	[HideInInspector]
	public float shakeSpeed;

	/// <summary>
	/// Distance at which the distance-based force scale reaches 1. Closer than this, the push
	/// weakens.
	/// </summary>
	float maxSpeedRadius;
	float maxSpeedRadiusSq;

	Vector3 targetPos;

	/// <summary>
	/// Number of physics steps of steering force still owed. SetTargetPos sets it to 1 and each
	/// steering step takes one away.
	/// </summary>
	int accelerate;

	bool accelerating;

	// Коефициент для минимальной скорости -- speed multiplicator
	// * Используется, когда герой приходит к точке назначения
	// * Он слегка замедляется, чтобы выставить корабли в линию
	float speedKoef;

	/// <summary>
	/// Set once the hover centre has been anchored, so the centre is not moved again on every slow
	/// step.
	/// </summary>
	bool targetPosChangedAfterStop;

	[HideInInspector]
	public bool isCaptain;

	float actualSpeedSq;

	Transform myTransform;
	Rigidbody myRigidbody;

	public HeroMovement()
	{
		acceleration = 1800;

		maxSpeed = 12;

		maxSpeedSq = maxSpeed * maxSpeed;

		floatingRadius = 1;

		floatingSpeed = 1;

		shakeRadiusX = 2;

		shakeRadiusY = 2;

		shakeSpeed = 20;

		// * Максимально видимый радиус 
		maxSpeedRadius = 6;

		maxSpeedRadiusSq = maxSpeedRadius * maxSpeedRadius;

		// * Пока нету новой позиции, стоит нулевой.
		targetPos = Vector3.zero;

		// * Не устанавливаем коэффициент, пока не придем к точке назначения.
		speedKoef = -1;
	}

	public void Start()
	{
		// maxSpeed may be set after the constructor, so its square is taken again here.
		maxSpeedSq = maxSpeed * maxSpeed;
		myTransform = transform;
		// FixedUpdate also reads the rigidbody property directly, not only this cached copy.
		myRigidbody = rigidbody;
	}

	public void FixedUpdate()
	{
		float speedMultiplier = 1f;

		// Если происходит ускорение -- acceleration is happening
		// * Движение к точке назначения 
		// * Движение к актуальной позиции 
		if (accelerate > 0)
		{
			// * Когда ускорение происходит, не будет перемещения в коридоре
			targetPosChangedAfterStop = false;

			// * Устанавливает speed multiplicator -- set spdmlpr
			if (speedKoef >= 0)
			{
				// * множитель равняется добавочной скорости -- mlpr equals spddd
				speedMultiplier = speedKoef;
			}
			else
			{
				Debug.Log("ASDFASDFASDF");
				// * Рассчитываем расстояние от позиции героя до целевой позиции
				// * Делим на квадрат радиуса максимальной скорости, чтобы вычислить коэффициент скорости
				// * Скорость уменьшается к точке в соответствии с локальным квадратичным расстоянием
				speedMultiplier = Vector3.SqrMagnitude(myTransform.position - targetPos) / maxSpeedRadiusSq;

				// * Возведение в квадрат скорость
				speedMultiplier *= speedMultiplier;

				// * Нормализируем номер в диапозоне от 0.2f до 1f
				speedMultiplier = Mathf.Clamp(speedMultiplier, 0.2f, 1f);
			}

			// * Рассчитываем силу в направлении целевой позиции
			Vector3 dir = (targetPos - myTransform.position).normalized * acceleration * speedMultiplier;

			// * Рассчитываем актуальную скорость для расчетов дальше
			// * Динамические расчеты зависят от этого
			float actualSpeedPercent = 1 - rigidbody.velocity.magnitude / maxSpeed;

			// * Рассчитываем как сильно новое перемещение направлено в противоположную сторону от прошлого перемещения
			float dot = Vector3.Dot(rigidbody.velocity, dir);

			// Vector3.Lerp clamps its weight to 0..1. Moving against the force, or standing still,
			// gives the full push. Moving along it, the push fades as speed nears maxSpeed, and it
			// reverses above maxSpeed.
			Vector3 newDir = dir * actualSpeedPercent;

			// * Рассчитываем итоговое переключение скорости
			Vector3 upgradedDir = Vector3.Lerp(dir, newDir, dot);

			// * Добавляем скорость
			rigidbody.AddForce(upgradedDir);

			// * Подсчитываем ускорение до нуля -- counting unil zero
			accelerate -= 1;
		}
		else
		{
			// ! Здесь создается коридор
			if (!targetPosChangedAfterStop && rigidbody.velocity.sqrMagnitude < 4)
			{
				// Below 2 units per second the current position becomes the hover centre.
				targetPos = myTransform.position;
				targetPosChangedAfterStop = true;
			}

			// The radius must be nonzero because it is a divisor, and hovering is skipped while
			// gravity is on.
			if (targetPosChangedAfterStop && floatingRadius != 0 && !rigidbody.useGravity)
			{
				// * Рассчитываем тригонометрически позицию в коридоре
				Vector3 hoverPoint = new Vector3(targetPos.x + Mathf.Cos(floatingSpeed / floatingRadius * Time.time / 1.325f) * floatingRadius,
					targetPos.y + Mathf.Sin(floatingSpeed / floatingRadius * Time.time) * floatingRadius,
					targetPos.z);

				// * Рассчитываем активное перемещение в стороне от основного
				Vector3 direction = (hoverPoint - myTransform.position).normalized * acceleration * 0.1f * floatingSpeed;

				// * Расчитываем актуальную скорость для дальнейших расчетов
				float actualSpeedPercent = 1 - rigidbody.velocity.magnitude / maxSpeed;

				// * Рассчитываем как сильно новое перемещение направлено в противоположную сторону от прошлого перемещения
				float dot = Vector3.Dot(rigidbody.velocity, direction);

				Vector3 brakingDir = direction * actualSpeedPercent;

				// * Рассчитываем итоговое переключение скорости
				Vector3 upgradedDir = Vector3.Lerp(direction, brakingDir, dot);

				// * Добавляем скорость
				rigidbody.AddForce(upgradedDir);
			}
			// Cleared on the first step that applies no steering force.
			accelerating = false;
		}

		//Trembling (Shaking)
		if (shakeDuration > 0)
		{
			// Counts down in seconds.
			shakeDuration -= Time.deltaTime;
			Vector3 offset = Vector3.zero;

			if (shakeRadiusX != 0)
				offset.x = Mathf.Cos(shakeSpeed / shakeRadiusX * Time.time / 1.325f) * shakeRadiusX;
			if (shakeRadiusY != 0)
				offset.y = Mathf.Sin(shakeSpeed / shakeRadiusY * Time.time) * shakeRadiusY;

			Vector3 shakePoint = myTransform.position + offset;

			// If both radii are 0 the offset is zero, normalizing gives a zero vector, and no
			// force is added.
			Vector3 direction = (shakePoint - myTransform.position).normalized * acceleration * 0.1f * shakeSpeed;

			float actualSpeedPercent = 1 - rigidbody.velocity.magnitude / maxSpeed;

			float dot = Vector3.Dot(rigidbody.velocity, direction);

			Vector3 brakingDir = direction * actualSpeedPercent;

			Vector3 upgradedDir = Vector3.Lerp(direction, brakingDir, dot);

			rigidbody.AddForce(upgradedDir);
		}

		// Captain rotating
		if (isCaptain)
		{
			// Squared speed as a fraction of squared maxSpeed: a speed of 6 with maxSpeed 12 gives
			// 36/144 = 0.25. It is only updated for a captain.
			actualSpeedSq = Vector3.SqrMagnitude(myRigidbody.velocity) / maxSpeedSq;
			// Each step closes 5% of the gap between the current facing and the velocity.
			myTransform.up = Vector3.Lerp(myTransform.up, myRigidbody.velocity, 0.05f);
		}
	}

	public void SetTargetPos(Vector3 targetPos_)
	{
		this.targetPos = targetPos_;

		// Arms exactly one physics step of steering force.
		accelerate = 1;
		accelerating = true;
 	}

	public void SetSpeedKoef(float spdK)
	{
		speedKoef = spdK;
	}

	public float GetMaxSpeed()
	{
		return this.maxSpeed;
	}

	public float GetActualSpeedSq()
	{
		return actualSpeedSq;
	}

	public Vector3 GetTargetPos()
	{
		return targetPos;
	}

	public bool IsAccelerating()
	{
		return accelerating;
	}

	public void Main()
	{
	}
}
