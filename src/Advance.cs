using UnityEngine;

/// <summary>
/// The march to the next wave: living players play their run motion for a moment, then the
/// component removes itself (AdvanceLoop waits for that).
/// </summary>
public class Advance : MonoBehaviour
{
	public Manager manager;

	const float ADVANCE_TIME = 1.5f;

	float timer;

	void Start()
	{
		for (int i = 0; i < manager.playerSpine.Length; i++)
		{
			if (!manager.playerSpine[i].isDead)
			{
				manager.playerSpine[i].GetComponent<Animator>().SetTrigger("Run");
			}
		}
	}

	void Update()
	{
		timer += Time.deltaTime;
		if (timer > ADVANCE_TIME)
		{
			Destroy(this);
		}
	}
}
