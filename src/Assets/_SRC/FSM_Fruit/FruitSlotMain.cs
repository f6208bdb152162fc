/*
 * Builds and drives the fruit slot state machine. On awake it puts a new model and FSM into
 * Settings and registers the Init, Ready, Play and Win states plus common service states. On start
 * it enters Init and hides the cursor, and each frame it advances the FSM by the frame time.
 */
using CyroTro;
using SolreTec;
using SolreTec.Common.SingleGames;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.FSM;
using ZalmeNo.Internal.Proto.QuadaNia;
using UnityEngine;

namespace FruitSlots._SRC.FSM_Fruit
{
public class FruitSlotMain : MonoBehaviourExtBind
{
    [OnAwake]
    void Init()
    {
        Settings.Model = new RocketModel();
        Settings.Fsm = new FSM();

        CreateFsm(Settings.Fsm);
    }
    
    /// <summary>
    /// Virtual, so a subclass can register a different set of states.
    /// </summary>
    protected virtual void CreateFsm(FSM fsm)
    {
        fsm.Add(new SInitFruit());
        fsm.Add(new SReadyFruit());
        fsm.Add(new SPlayFruit());
        fsm.Add(new SWinFruit());

        CommonUtils.AddServiceStates(Settings.Fsm);
    }

	private void DebugCurrentState()
    {
        Debug.LogWarning(Model.Get<PFruitSlotState>("State"));
    }

    [OnStart]
	void StartFsm()
	{
		Settings.Fsm.Start("Init");
		Cursor.visible = false;
	}

	[OnUpdate]
	void UpdateFsm()
	{
		Settings.Fsm?.Update(Time.deltaTime);
	}
}
}
