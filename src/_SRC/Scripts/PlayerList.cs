/*
 * Keeps one FruitsPlayerFSM clone for each player device in the PlayersDevices list held by
 * GlobalModel. OnPlayersDevicesChanged runs on the event subscribed in StartThis and also carries
 * an OnRefresh attribute. Each call grows the clone pool, publishes the player count, pushes
 * device data into each clone and decides which clones stay visible. Init hides the proto
 * template, which serves only as the source of clones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeNo.Base;
using FruitSlots._SRC.FSM_PlayerFruit;
using SolreTec.Common.Device;
using UnityEngine;

namespace FruitSlots._SRC
{
    public class PlayerList : MonoBehaviourExtBind
    {
        public GameObject disconnectedAllDevices;
        /// <summary>
        /// Caps how many devices from the list get a player.
        /// </summary>
        public int maxPlayersDebug = 5;
        /// <summary>
        /// Seconds a disconnected player with no balance stays visible before it is hidden.
        /// </summary>
        public float hideTime = 10f;
        public FruitsPlayerFSM proto;
        private readonly List<FruitsPlayerFSM> _players = new List<FruitsPlayerFSM>();

        [OnAwake]
        public void Init()
        {
            proto.gameObject.SetActive(false);
        }

        [OnStart]
        public void StartThis()
        {
            GlobalModel.EventManager.AddAction("OnPlayersDevicesChanged", OnPlayersDevicesChanged);
        }


        [OnDestroy]
        public void DestroyThis()
        {
            GlobalModel.EventManager.RemoveAction("OnPlayersDevicesChanged", OnPlayersDevicesChanged);
        }


        [OnRefresh(0.5f, 0.2f)]
        public void OnPlayersDevicesChanged()
        {
            var playersDevicesList = GlobalModel.Get("PlayersDevices", new List<APlayerDevice>());
            // Clones are added here but never destroyed. If the list shrinks, surplus clones keep
            // their last state and are not revisited by the loops below.
            playersDevicesList = playersDevicesList.Take(maxPlayersDebug).ToList();
            while (_players.Count < playersDevicesList.Count)
            {
                var p = Instantiate(proto, transform, false);
                // Clones copy the hidden template's inactive state, so each one has to be
                // activated explicitly.
                p.gameObject.SetActive(true);
                _players.Add(p);
            }

            // The -1 default means the first call always publishes the count, to both the local
            // and the global model.
            if (GlobalModel.GetInt("PlayersCount", -1) != _players.Count)
            {
                Model.Set("PlayersCount", _players.Count);
                GlobalModel.Set("PlayersCount", _players.Count);
            }

            for (var i = 0; i < playersDevicesList.Count; i++)
            {
                // Clone i is paired with list entry i, so which clone serves a device depends on
                // the device's position in the list.
                _players[i].UpdateDeviceData(playersDevicesList[i].PlayerIndex, playersDevicesList[i]);
                _players[i].Init(playersDevicesList[i].PlayerIndex);
            }

            var activeIndex = -1;
            var activeCount = 0;

            for (var i = 0; i < playersDevicesList.Count; i++)
            {
                var balance = Model.GetLong($"P{_players[i].Index}Balance", 0);

                // A player stays visible while connected or while its balance is positive.
                // Otherwise it is hidden once hideTime seconds have passed since DisconnectedTime;
                // for example, with hideTime 10, a player disconnected 4 seconds ago is left as it
                // was.
                if (!_players[i].DisconnectVisible || balance > 0)
                {
                    _players[i].gameObject.SetActive(true);
                    activeCount++;
                    if (activeIndex < 0)
                    {
                        activeIndex = i;
                    }
                }
                else
                {
                    var delta = (DateTime.Now - _players[i].DisconnectedTime).TotalSeconds;
                    if (delta >= hideTime)
                    {
                        _players[i].gameObject.SetActive(false);
                    }

                    if (_players[i].gameObject.activeSelf && activeIndex < 0)
                    {
                        activeIndex = i;
                    }
                }
            }

            var activePlayers = _players.Where(p => p.gameObject.activeSelf).ToList();
            // The all-disconnected notice shows only when no clone is active, surplus clones
            // included.
            disconnectedAllDevices.SetActive(activePlayers.Count == 0);
        }
    }
}
