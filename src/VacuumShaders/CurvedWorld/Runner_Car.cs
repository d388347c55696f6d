/*
 * Example car for a runner scene. It spawns at a random lane x in [-3.5, 3.5], height 1 and a
 * whole-number z from 140 to 239. It gets a speed factor in [2, 6]. Each physics step it moves
 * along the scene manager's move vector, and it is handed back to the manager once it falls below
 * y -10.
 */
using System;
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
	[AddComponentMenu("VacuumShaders/Curved World/Example/Runner/Car")]
	public class Runner_Car : MonoBehaviour
	{
		Rigidbody rigidBody;
		public float speed =1;

		void Start()
		{
			rigidBody = GetComponent<Rigidbody>();
			transform.position = new Vector3(UnityEngine.Random.Range(-3.5f,3.5f), 1, UnityEngine.Random.Range(140, 240));

			speed = UnityEngine.Random.Range(2f, 6f);
		}

		void FixedUpdate ()
		{
			// Speed is the product of the scene speed and this car's own factor, so a factor of 4
			// moves the car twice as fast as one of 2.
			rigidBody.MovePosition(transform.position + Runner_SceneManager.moveVector * Runner_SceneManager.get.speed * Time.deltaTime * speed );
			
			if(transform.position.y < -10) Runner_SceneManager.get.DestroyCar(this);
		}
	}
}
