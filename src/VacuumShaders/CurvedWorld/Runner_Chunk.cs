/*
 * Moves a runner scene chunk each frame by the scene manager's move vector times its speed. In the
 * physics step it hands the chunk to the manager once it passes z -100.
 */
using UnityEngine;


namespace VacuumShaders.CurvedWorld
{
	[AddComponentMenu("VacuumShaders/Curved World/Example/Runner/Move Element")]
	public class Runner_Chunk : MonoBehaviour
	{

		void Update () 
		{
			transform.Translate(Runner_SceneManager.moveVector * Runner_SceneManager.get.speed * Time.deltaTime); 
		}
		

		void FixedUpdate () 
		{
			if(transform.position.z < -100)	Runner_SceneManager.get.DestroyChunk(this);
		}
	}
}
