using System;
using System.Reactive.Linq;
using SolreTec.Common.Internal.LocalServer;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace SolreTec.Common.Internal.Client
{
    /// <summary>Talks to the game server (the local one, in the same process): each request is handed over as it is, and
    /// its response goes to ResponseReceived (the model) before the caller gets it; a refusal reaches the caller's error.</summary>
    public class GameClient
    {
        public static GameClient Instance { get; } = new GameClient();

        public AGameLocalServer Server { get; set; }
        public bool Connected => Server != null;

        public event Action<PClientResponse> ResponseReceived;

        public IObservable<PClientResponse> Request(PFruitSlotGameRequest request) => Request(request, new PClientRequest());

        public IObservable<PClientResponse> Request(PDoubleGameRequest request) => Request(new PClientRequest { Double = request });

        public IObservable<PClientResponse> Request(PFruitSlotGameRequest request, PClientRequest baseRequest)
        {
            baseRequest.FruitSlots = request;
            return Request(baseRequest);
        }

        public IObservable<PClientResponse> Request(PClientRequest request)
        {
            return Observable.Defer(() =>
            {
                if (Server == null)
                {
                    return Observable.Throw<PClientResponse>(new DisconnectException());
                }
                PClientResponse response;
                try
                {
                    response = Server.RequestHandle(request);
                }
                catch (Exception e)
                {
                    return Observable.Throw<PClientResponse>(e);
                }
                ResponseReceived?.Invoke(response);
                return Observable.Return(response);
            });
        }
    }
}
