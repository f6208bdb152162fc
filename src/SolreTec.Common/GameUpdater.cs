using System;
using SolreTec.Common.Internal.Client;
using UnityEngine;
using ZalmeNo.Base;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace SolreTec.Common
{
    /// <summary>Polls the server every TickTime ms (the model's, 200 by default), puts every response into the model and
    /// then tells the main FSM (OnStateRefresh).</summary>
    public abstract class GameUpdater : MonoBehaviourLight
    {
        private float _nextRequest;

        public abstract IObservable<PClientResponse> Request();

        public abstract void ApplyResponse(PClientResponse res);

        private void Awake()
        {
            GameClient.Instance.ResponseReceived += ApplyResponse;
        }

        private void OnDestroy()
        {
            GameClient.Instance.ResponseReceived -= ApplyResponse;
        }

        private void Update()
        {
            if (Time.time < _nextRequest)
            {
                return;
            }
            _nextRequest = Time.time + Model.GetLong("TickTime", 200) / 1000f;
            Request().Subscribe(_ => Fsm?.Invoke("OnStateRefresh"), error => Log.Error(error));
        }
    }
}
