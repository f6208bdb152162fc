/*
 * A game server that runs in the same process. On Awake it gives each place a starting balance and
 * registers itself as GameClient's server. On destroy it unregisters itself, but only if it is
 * still the registered server. Subclasses answer requests in RequestHandle. Balances live in a
 * sorted map of PBalance records, and each record is created the first time its place is used.
 */
using System.Collections.Generic;
using SolreTec.Common.Internal.Client;
using UnityEngine;
using ZalmeNo.Base;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace SolreTec.Common.Internal.LocalServer
{
    /// <summary>A game server inside the game: the client talks to it, and it keeps the places' balances.</summary>
    public abstract class AGameLocalServer : MonoBehaviourLight
    {
        /// <summary>The balance every place (1 to MaxPlaces) holds from the start.</summary>
        [SerializeField] private long testBalance = 10000;

        public const uint MaxPlaces = 5;

        public LocalBalances Balances { get; private set; }

        public abstract PClientResponse RequestHandle(PClientRequest request);

        protected virtual void Awake()
        {
            Balances = new LocalBalances(testBalance);
            GameClient.Instance.Server = this;
        }

        private void OnDestroy()
        {
            // The identity check keeps a newer server that has replaced this one from being
            // cleared.
            if (GameClient.Instance.Server == this)
            {
                GameClient.Instance.Server = null;
            }
        }
    }

    public class LocalBalances
    {
        public BalanceStorage Balances { get; } = new BalanceStorage();

        public LocalBalances(long startBalance)
        {
            // Places run from 1 to MaxPlaces inclusive, so five places hold startBalance; place 0
            // is not seeded.
            for (uint place = 1; place <= AGameLocalServer.MaxPlaces; place++)
            {
                Balances.LoadData(place).Value = startBalance;
            }
        }

        public void ChangeBalance(uint place, long delta)
        {
            // LoadData creates a missing place, so a place outside 1..MaxPlaces is added here
            // rather than refused. The delta may be negative.
            Balances.LoadData(place).Value += delta;
        }
    }

    public class BalanceStorage
    {
        private readonly SortedDictionary<uint, PBalance> _balances = new SortedDictionary<uint, PBalance>();

        public PBalance LoadData(uint place)
        {
            if (!_balances.TryGetValue(place, out var balance))
            {
                _balances[place] = balance = new PBalance { PlaceId = place };
            }
            return balance;
        }

        /// <summary>
        /// Returns the live map itself, so callers see, and can change, every stored balance.
        /// </summary>
        public SortedDictionary<uint, PBalance> LoadAllData() => _balances;
    }
}
