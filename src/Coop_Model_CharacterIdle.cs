using UnityEngine;

/**
 * 캐릭터의 idle 패킷
 */
[StatePacketAttribute(typeof(CharacterStateIdle), typeof(Converter))]
public class Coop_Model_CharacterIdle : Coop_Model_StatePacket
{
    #region member variables
	bool isSkillWaitingMode;
	
	float pat = 0;
	
	/// <summary>
	/// Defaults to -1 until it is set from a state or from a received packet.
	/// </summary>
	int psi = -1;
    #endregion // member variables

    #region constructor
    public Coop_Model_CharacterIdle()
    {
        packet_type = PACKET_TYPE.CHARACTER_IDLE;
    }
    #endregion // constructor
	
	
	#region variable accessors
    public bool IsSkillWaitingMode
    {
	get { return isSkillWaitingMode;   }
	set { isSkillWaitingMode = value; }
    }

    public int PrevSkillId
    {
	get { return psi;   }
	set { psi = value; }
    }
	
	public float PrevAttackTime
	{
		get { return pat; }
		set { pat = value; }
	}
	
	#endregion
	
    public class Converter : IStatePacketConverter
    {
	public IState ToState(Coop_Model_StatePacket packet)
	{
	    // An explicit cast, so a packet of any other type throws InvalidCastException.
	    var statePacket = (Coop_Model_CharacterIdle)packet;
	    // get character from StageManager with dest_object_id in packet
	    var character = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);

	    CharacterStateIdle state = new CharacterStateIdle(character);
	    // set private variables in state that need a packet from the network
	    state.Setup(statePacket.IsSkillWaitingMode);
		state.PrevSkillId = statePacket.psi;
		// The packet's attack time becomes the state's PrevActionTime, and ToPacket maps it back,
		// so keep both directions paired.
		state.PrevActionTime = statePacket.pat;

	    return state;
	}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			// Without a valid StageManager the owner's object id cannot be looked up, so no packet
			// is built and null is returned; callers must handle null.
			if (!Singleton<StageManager>.IsValid())
			{
				return null;
			}

	    // pull converted packet data out of state object
	    CharacterStateIdle idle_state = (CharacterStateIdle)state;
	    // create new Coop_Model_CharacterIdle packet
	    Coop_Model_CharacterIdle packet = new Coop_Model_CharacterIdle();
		packet.PrevSkillId = idle_state.PrevSkillId;
		packet.PrevAttackTime = idle_state.PrevActionTime;
		
	    packet.IsSkillWaitingMode = idle_state.IsSkillWaiting;
		
	    // fill in dest object id of state's character object
	    packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(idle_state.owner);

	    return packet;
	}
    }
}
