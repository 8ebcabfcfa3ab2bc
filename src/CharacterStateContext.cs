/*
 * Decides whether a character's state should sync: state ID 2 syncs at most once per 0.2 of
 * accumulated 3D delta time, and every other ID always syncs.
 */
using UnityEngine;

public class CharacterStateContext<T> : StateContext<T>
	where T : Character
{
	const float SYNC_STATE_INTERVAL = 0.2f;
	/// <summary>
	/// Starts at the interval, so the first check on ID 2 syncs immediately.
	/// </summary>
	float elapsedTime = 0.2f;

	public CharacterStateContext()
	{
	}


	protected override bool isSyncState(IState state)
	{
		bool ret = true;

		// Time accumulates on every call, whatever the state's ID.
		elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;

		int id = state.GetID();
		switch (id)
		{
			case 2:
				if (elapsedTime < SYNC_STATE_INTERVAL)
				{
					ret = false;
				}
				else
				{
					elapsedTime = 0;
				}
			break;
		}

		return ret;
	}

}
