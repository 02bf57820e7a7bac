/*
 * Defines a rectangle of four corner points centred on its transform, spawns targets on its edges
 * and relays speed and teleport commands to them. SpawnTargets places each Target at a random spot
 * along an edge and hands it this track and the player's Gun. As they move, the targets call
 * GetPoints, GetNextIndex, cornerRadius and GetRotation. The last spawned set is kept for the
 * broadcast methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Track : MonoBehaviour
{
    /// <summary>
    /// Found by the Player tag in Awake and passed to each target, which waits for the gun to spin
    /// before moving.
    /// </summary>
    private Gun _player;

    [SerializeField] private Vector2 _size = new Vector2(5, 5);
    [SerializeField] private float _cornerRadius = 0.5f;
    public float cornerRadius => _cornerRadius;
    private Vector3[] _points;

    List<Target> _spawnedTargets = new List<Target>();

    /// <summary>
    /// The Corners Points of the track. Counter clock-wise after Top Left Point.
    /// </summary>
    public Vector3[] GetPoints()
    {
        // Rebuilds the corners into the same array on each call. With _size (5, 5), point 0 is
        // (-2.5, -2.5), 1 is (2.5, -2.5), 2 is (2.5, 2.5) and 3 is (-2.5, 2.5), all with z 0.
        if (_points == null || _points.Length != 4)
        {
            _points = new Vector3[4];
        }

        // 0 => Top Left Point
        _points[0] = -_size * 0.5f;

        // 1 => Top Right Point
        _points[1] = _size * 0.5f;
        _points[1].y *= -1;

        // 2 Bottom Right Point
        _points[2] = _size * 0.5f;

        // 3 => Bottom Left Point
        _points[3] = _size * 0.5f;
        _points[3].x *= -1;

        return _points;
    }


    private void Awake()
    {
        // Fills _points before any spawn, since SpawnTargets and GetNextIndex read the field
        // directly.
        GetPoints();

        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();
    }

    public void ApplySpeedToTargets(float speed)
    {
        if(_spawnedTargets == null)
        {
            return;
        }
        for (int i = 0; i < _spawnedTargets.Count; i++)
        {
            // Skips entries destroyed since spawning.
            if(_spawnedTargets[i]!= null)
            {

                _spawnedTargets[i].speed = speed;
            }
        }
    }
    public void BeginTpPhaseToTargets(BossPhase phase)
    {
        if (_spawnedTargets == null)
        {
            return;
        }
        for (int i = 0; i < _spawnedTargets.Count; i++)
        {
            if (_spawnedTargets[i] != null)
            {
                _spawnedTargets[i].SetTpPhase(phase);
            }
        }
    }
    public void ClearTpPhaseToTargets()
    {
        if (_spawnedTargets == null)
        {
            return;
        }
        for (int i = 0; i < _spawnedTargets.Count; i++)
        {
            if (_spawnedTargets[i] != null)
            {
                _spawnedTargets[i].UnsetTpPhase();
            }
        }
    }

    public static Quaternion GetRotation(Vector3 src, Vector3 dst)
    {
        Vector3 dir = dst - src;
        dir.Normalize();

        return Quaternion.AngleAxis(-90, dir) * Quaternion.LookRotation(Vector3.Cross(dir, Vector3.back), Vector3.forward);
    }

    public void SpawnTargets(Stage stage, List<Target> outSpawnedTargets)
    {
        // Each swap happens with a 50% chance when the stage allows it.
        bool swapTopBottom = stage.canSwapTopBottom && UnityEngine.Random.Range(0, 2) == 0;
        bool swapLeftRight = stage.canSwapLeftRight && UnityEngine.Random.Range(0, 2) == 0;

        // Edges run 0→1, 1→2, 2→3 and 3→0. Unswapped, bottomTargets go on 0→1, rightTargets on
        // 1→2, topTargets on 2→3 and leftTargets on 3→0.
        SpawnTargets(swapTopBottom ? stage.topTargets : stage.bottomTargets, 0, 1, stage.speed, outSpawnedTargets);
        SpawnTargets(swapLeftRight ? stage.leftTargets : stage.rightTargets, 1, 2, stage.speed, outSpawnedTargets);
        SpawnTargets(swapTopBottom ? stage.bottomTargets : stage.topTargets, 2, 3, stage.speed, outSpawnedTargets);
        SpawnTargets(swapLeftRight ? stage.rightTargets : stage.leftTargets, 3, 0, stage.speed, outSpawnedTargets);

        // Update spawned targets.
        _spawnedTargets.Clear();
        // Copies the whole caller list, so anything it held before the call also receives the
        // broadcasts.
        _spawnedTargets.AddRange(outSpawnedTargets);
    }

    private void SpawnTargets(SpawnableTarget[] targets, int srcPoint, int dstPoint, float speed, List<Target> outSpawnedTargets)
    {
        if (targets == null)
        {
            return;
        }

        foreach (SpawnableTarget t in targets)
        {
            Target instancedTarget = Instantiate(t.prefab, this.transform);

            // Start fraction along the edge, drawn between the target's minSpawn and maxSpawn.
            float initialT = UnityEngine.Random.Range(t.minSpawn, t.maxSpawn);

            Vector3 src = _points[srcPoint];
            Vector3 dst = _points[dstPoint];

            instancedTarget.transform.localPosition = Vector3.Lerp(src, dst, initialT);
            instancedTarget.transform.localRotation = Track.GetRotation(src, dst);
            instancedTarget.SetTrack(this, srcPoint, initialT, speed, _player);

            outSpawnedTargets.Add(instancedTarget);
        }
    }

    /// <summary>
    /// Wraps around the corners: with 4 points, 3 forward gives 0 and 0 backward gives 3.
    /// </summary>
    public int GetNextIndex(int current, bool isInversed)
    {
        if (!isInversed)
        {
            current++;
            return current >= _points.Length ? 0 : current;
        }

        current--;
        return current < 0 ? _points.Length - 1 : current;
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        // Tells a bullet it left the track area; only active objects are reported, and the
        // collider is expected to carry a Bullet component.
        if (collider.gameObject.activeInHierarchy)
        {
            collider.GetComponent<Bullet>().NotifyTriggerExit(this.gameObject);
        }        
    }
}
