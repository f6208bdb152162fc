/*
 * Drives the board of sectors by turning events from the model's event manager into sector calls:
 * bet changes, bet clears, play requests and game status changes. On a play request it spins a
 * highlight around the ring, with PlayAnim laps followed by StopAnim slowing onto the first
 * target. It waits for that landing through the shared _isStopAnimPlayed flag, then flies a pooled
 * star from the landed sector to each further target before notifying the state machine. Server
 * sector ids are mirrored into array indexes by TransformToSectorId where they enter. While
 * betting, an endless idle pattern cycles highlights until all coroutines are stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FruitSlots._SRC.Data;
using Sirenix.Utilities;
using ZalmeNo.Base;
using ZalmeNo.Model;
using UnityEngine;

namespace FruitSlots._SRC
{
    public class FieldController : MonoBehaviourExtBind
    {
        /// <summary>
        /// Number of final sectors that StopAnim steps through with deceleration-curve delays
        /// before landing; the sectors before them are stepped at the constant lap pace.
        /// </summary>
        [SerializeField] private int stopThreshold;

        [SerializeField] private GameObject backEffectPrefab;

        [SerializeField] private GameObject starsEffectPrefab;
        [SerializeField] private StarController starEffectPrefab;
        [SerializeField] private FieldConfig fieldConfig;
        [SerializeField] private FieldSector[] sectors;

        [SerializeField] private AnimationCurve speedCurve;
        [SerializeField] private float speed;


        /// <summary>
        /// Array index, already mirrored by Stop, where StopAnim must land.
        /// </summary>
        private int _targetSlot;
        /// <summary>
        /// Cleared by Play and set by Stop; PlayAnim reads it only at the end of a lap, so a stop
        /// request takes effect once the current lap finishes.
        /// </summary>
        private bool _isStopped;
        /// <summary>
        /// Effect pools: an entry is reused when its GameObject is inactive, and a new one is
        /// instantiated under the parent transform only when none is free.
        /// </summary>
        List<StarController> stars = new();
        List<GameObject> backEffects = new();
        List<GameObject> starsEffects = new();
        /// <summary>
        /// Handshake flag: StopAnim sets it once the landing is shown, and PlayFieldAnimation polls
        /// it every frame and clears it at the end.
        /// </summary>
        private bool _isStopAnimPlayed;
        /// <summary>
        /// Array index where the last spin stopped; the next spin starts its first lap here.
        /// </summary>
        private int _fromSlot;

        [OnStart]
        private void PerformStart()
        {
            // Each subscription here is removed in Unsubscribe with the same name and signature,
            // so the two lists must change together.
            Model.EventManager.AddAction<int, EFruitsType, int>("OnBetsChanged", BetsChanged);
            Model.EventManager.AddAction<int>("OnBetsClear", ClearBets);
            Model.EventManager.AddAction<uint[],float>("FieldPlayAnimation", StartPlayFieldAnimation);
            Model.EventManager.AddAction<EFruitGameStatus>("OnGameStatusChanged",  OnGameStatusChanged);
            Initialize();
        }

        private void OnGameStatusChanged(EFruitGameStatus status)
        {
            // Only entering the Bet status acts: every sector is reset, any running spin, star
            // flight or idle loop is stopped, the idle pattern restarts and landing effects are
            // hidden.
            if (status == EFruitGameStatus.Bet)
            {
                foreach (var sector in sectors)
                {
                    sector.ResetThis();
                }

                // Stopping first keeps a second idle loop from running alongside an existing one
                // or a spin.
                StopAllCoroutines();
                StartIdleFieldAnimation();
                backEffects.ForEach(effect =>
                {
                  effect.SetActive(false);
                });
                starsEffects.ForEach(effect =>
                {
                    effect.SetActive(false);
                });
            }
        }

        private void StartPlayFieldAnimation(uint[] targetSectors, float time)
        {
            // Cancels the idle loop and any earlier spin, so only one sequence drives the sectors.
            StopAllCoroutines();
            StartCoroutine(PlayFieldAnimation(targetSectors,  time));
        }
        
        private void StartIdleFieldAnimation()
        {
            StartCoroutine(PlayIdleFieldAnimation());
        }

        /// <summary>
        /// Loops until stopped, alternating two 24-step phases at one second per step; each step
        /// resets every sector and lights a new set shifted by one. With 24 sectors, step 0 of the
        /// first phase lights 0,1,6,7,12,13,18,19 and step 0 of the second lights 0,3,6 and so on
        /// up to 21.
        /// </summary>
        private IEnumerator PlayIdleFieldAnimation()
        {
            int currentStartIndex;

            while (true) 
            {
                currentStartIndex = 0;
                
                for (int i = 0; i < 24; i++)
                {
                    foreach (var sector in sectors)
                        sector.SetHighlight(false);
                    
                    for (int j = 0; j < 4; j++)
                    {
                        int startIndex = (currentStartIndex + j * 6) % sectors.Length;
                        int secondIndex = (startIndex + 1) % sectors.Length;
                        sectors[startIndex].SetHighlight(true);
                        sectors[secondIndex].SetHighlight(true);
                    }

                    yield return new WaitForSeconds(1f);

                    currentStartIndex = (currentStartIndex + 1) % sectors.Length;
                }
                
                currentStartIndex = 0;
                
                for (int i = 0; i < 24; i++)
                {
                    foreach (var sector in sectors)
                        sector.SetHighlight(false);
                    
                    for (int j = 0; j < 8; j++)
                    {
                        int index = (currentStartIndex + j * 3) % sectors.Length;
                        sectors[index].SetHighlight(true);
                    }

                    yield return new WaitForSeconds(1f);

                    currentStartIndex = (currentStartIndex + 1) % sectors.Length;
                }
            }
        }


        private IEnumerator  PlayFieldAnimation(uint[] targetSectors, float time)
        {
            // The total time is split evenly over the targets, and the spin runs for half of one
            // share before the stop is requested; for example, 6 seconds for 3 targets gives 2 per
            // target and a 1 second wait.
            var timePerSector = time / targetSectors.Length;
            // _fromSlot already holds an array index, so mirroring it here and again in PlayAnim
            // gives back the same index.
            Play(TransformToSectorId(_fromSlot));

            yield return new WaitForSeconds(timePerSector / 2);
            // The spin lands only on the first target; this loop then waits each frame until
            // StopAnim reports the landing.
            Stop(targetSectors[0]);
            while (!_isStopAnimPlayed)
            {
                yield return null;
            }

            if (targetSectors.Length > 1)
            {
                // Each further target gets a star flying from the first target's sector, one
                // flight after another.
                var startSlot = sectors[TransformToSectorId((int)targetSectors[0])];
                for (int i = 1; i < targetSectors.Length; i++)
                {
                    var targetSector = sectors[TransformToSectorId((int)targetSectors[i])];
                    StarController star = stars.FirstOrDefault(d => !d.gameObject.activeSelf);

                    if (star == null)
                    {
                        star = Instantiate(starEffectPrefab, transform.parent);
                        stars.Add(star);
                    }

                    var startPos = startSlot.transform.position;
                    var targetPos =  targetSector.transform.position;
                    star.transform.position = startPos;
                    star.ChangeActive(true);
                    
                    // The curve's control point is the midpoint shifted vertically by a random
                    // amount: downward when the start is lower than the target, upward otherwise.
                    Vector3 controlPoint = (startPos + targetPos) / 2 + Vector3.up * (startPos.y < targetPos.y 
                        ? UnityEngine.Random.Range(-1f, -3f) 
                        :  UnityEngine.Random.Range(1f, 3f));
                    float t = 0f;
                    float elapsedTime = 0f;
                    
                    // Progress is the speed curve at elapsedTime / timePerSector times speed. The
                    // flight ends only once that value reaches 1, so the curve and speed must be
                    // able to get there. t can pass 1, and the star is snapped to targetPos
                    // afterwards.
                    while (t < 1f)
                    {
                        elapsedTime += Time.deltaTime;
                        t = speedCurve.Evaluate(elapsedTime / timePerSector) * speed;
                        star.UpdatePosition(startPos, controlPoint, targetPos, t);
                        yield return null;
                    }


                    star.transform.position = targetPos;
                    GameObject starEffect = starsEffects.FirstOrDefault(e => !e.activeSelf);
                    if (starEffect == null)
                    {
                        starEffect = Instantiate(starsEffectPrefab, transform.parent);
                        starsEffects.Add(starEffect);
                    }
                    
                    // Landing effects come from the pools in the same way as stars, and they stay
                    // active until the next Play or Bet status hides them.
                    GameObject backEffect = backEffects.FirstOrDefault(back => !back.activeSelf);
                    starEffect.transform.position = targetPos;
                    if (backEffect == null)
                    {
                        backEffect = Instantiate(backEffectPrefab, transform.parent);
                        backEffects.Add(backEffect);
                    }
                    backEffect.transform.position = targetPos;
                    
                    backEffect.SetActive(true);
                    starEffect.SetActive(true);
                    
                    targetSector.Forever();
                }
            }
            // Cleared so the next play waits for its own landing; stars are hidden here, but
            // landing effects stay visible.
            _isStopAnimPlayed = false;
            
            stars.ForEach(star =>
            {
                star.ChangeActive(false);
            });
            
            // Tells the state machine that the field sequence is done.
            Fsm.Invoke("OnFieldAnimationComplete");
        }

        private void ClearBets(int id)
        {
            Debug.LogWarning($"ClearBets");
            // Removes this player's marker from every sector; sectors without that player only
            // redraw.
            foreach (var sector in sectors)
            {
                sector.RemovePlayer(id);
            }
        }

        private void BetsChanged(int id,EFruitsType type, int count)
        {
            // A count of zero or less adds nothing; otherwise the player is added to every sector
            // showing the bet's fruit type.
            if (count <= 0)
            {
                return;
            }

            sectors.Where(sector => sector.currentType == type).ForEach(sector =>
            {
                sector.AddPlayer(id);
            });
        }

        private void Play(int startId)
        {
            // Clears the stop request, hides all landing effects and resets every sector before
            // the first lap starts.
            _isStopped = false;
            
            backEffects.ForEach(effect =>
            {
                effect.SetActive(false);
            });
            
            starsEffects.ForEach(effect =>
            {
                effect.SetActive(false);
            });

            foreach (var sector in sectors)
            {
                sector.ResetThis();
            }
            StartCoroutine(PlayAnim(startId));
        }

        private int TransformToSectorId(int serverSectorId)
        {
            // Mirrors an id across the ring and is its own inverse: with 24 sectors, 0 maps to 23
            // and 23 maps to 0.
            return sectors.Length - serverSectorId - 1;
        }
        
        [Bind]
        private void Initialize()
        {
            // The literal tables hold one type and one coefficient per sector. Reversing them and
            // then placing entry i at TransformToSectorId(i) cancel each other out when there are
            // 24 sectors, so sectors[j] gets the j-th literal entry.
            int[] sectorTypes = {
                5, 7, 2, 2, 3, 3, 1, 6, 6, 8, 3, 5, 5, 7, 0, 0, 3, 1, 1, 4, 4, 9, 3, 7
            };
                
            int[] coef = new[]
            {
                0, 0, 50, 0, 0, 3, 0, 0, 3, 0, 0, 3, 0, 0, 3, 0, 0, 3, 0, 3, 0, 0, 0, 3
            };

            sectorTypes = sectorTypes.Reverse().ToArray();
            coef = coef.Reverse().ToArray();
            for (int i = 0; i < sectorTypes.Length; i++)
            {
                sectors[TransformToSectorId(i)].Initialize((EFruitsType)sectorTypes[i], coef[i]);    
            }
        }

        private void SetBet(int cellId, int playerId)
        {
            // Clamping keeps the marker sprite index, which FieldSector computes as id - 1, within
            // 0..4.
            playerId = Mathf.Clamp(playerId, 1, 5);
            sectors[TransformToSectorId(cellId)].AddPlayer(playerId);
        }

        private IEnumerator PlayAnim(int startId)
        {
           // Each lap steps from the start index to the end of the array, spending rotationTime
           // divided by the sector count on each highlight. At lap end it starts a new coroutine:
           // another lap from index 0 (the mirror of Length - 1) if no stop is set, otherwise
           // StopAnim.
           var timePerEach = 
               fieldConfig.rotationTime / sectors.Length;
            for (int i = TransformToSectorId(startId) ;  i< sectors.Length; i++)
            {
                sectors[i].Highlight();
                yield return new WaitForSeconds(timePerEach);
            }
            if (!_isStopped)
            {
                StartCoroutine(PlayAnim(sectors.Length -1));
            }
            else
            {
                StartCoroutine(StopAnim());
            }
        }

        private IEnumerator StopAnim()
        {
            var timePerEach = fieldConfig.rotationTime / sectors.Length;
            // Lands on _targetSlot in two stages: first it steps at lap pace from index 0 up to
            // stopThreshold sectors before the target, then it steps the last stopThreshold
            // sectors with slowing delays, wrapping past the end. With 24 sectors and a threshold
            // of 5, target 10 steps 0..4 fast, steps 5..9 slow and ends at 10. Target 2 starts at
            // 21, steps 0..20 fast, then steps 21, 22, 23, 0 and 1 slow, and ends at 2.
            int targ = _targetSlot;
            
            if (targ < stopThreshold)
            {
                targ = _targetSlot - stopThreshold;
                if (targ < 0)
                {
                    targ = sectors.Length + targ;
                }
                for (int i = 0; i < targ ;i++)
                {
                    sectors[i].Highlight();
                    yield return new WaitForSeconds(timePerEach);
                }
            }
            else
            {
                targ = targ - stopThreshold;
                for (int i = 0; i < targ ;i++)
                {
                    sectors[i].Highlight();
                    yield return new WaitForSeconds(timePerEach);
                }
            }

            for (int i = 0; i < stopThreshold ; i++)
            {
                sectors[targ].Highlight();
                targ ++;
                if (targ > sectors.Length - 1)
                {
                    targ = 0;
                }

                // Each delay is the deceleration curve evaluated at i / stopThreshold, which runs
                // from 0 up to just below 1.
                yield return new WaitForSeconds(fieldConfig.deceleration.Evaluate((float)i/stopThreshold));
            }

            // targ now equals _targetSlot; the landing sector gets pooled effects and its win
            // state.
            var pos = sectors[targ].transform.position;
            
            
            GameObject starEffect = starsEffects.FirstOrDefault(star => !star.activeSelf);
            if (starEffect == null)
            {
                starEffect = Instantiate(starsEffectPrefab, transform.parent);
                starsEffects.Add(starEffect);
            }
            starEffect.transform.position = pos;
            GameObject backEffect = backEffects.FirstOrDefault(star => !star.activeSelf);
            if (backEffect == null)
            {
                backEffect = Instantiate(backEffectPrefab, transform.parent);
                backEffects.Add(backEffect);
            }
            backEffect.transform.position = pos;
            starEffect.SetActive(true);
            backEffect.SetActive(true);
            
            sectors[targ].Forever();
            // Stored so the next spin starts where this one stopped; the flag then releases
            // PlayFieldAnimation's wait.
            _fromSlot = targ;
            _isStopAnimPlayed = true;
        }

        private void Stop(uint sectorId)
        {
            _isStopped = true;
            // The server id is mirrored to an array index, and PlayAnim sees the stop flag at the
            // end of its current lap.
            _targetSlot = TransformToSectorId((int)sectorId);
        }

        [OnDestroy]
        private void Unsubscribe()
        {
            Model.EventManager.RemoveAction<int, EFruitsType, int>("OnBetsChanged", BetsChanged);
            Model.EventManager.RemoveAction<int>("OnBetsClear", ClearBets);
            Model.EventManager.RemoveAction<uint[],float>("FieldPlayAnimation", StartPlayFieldAnimation);
            Model.EventManager.RemoveAction<EFruitGameStatus>("OnGameStatusChanged",  OnGameStatusChanged);
        }
    }
}
