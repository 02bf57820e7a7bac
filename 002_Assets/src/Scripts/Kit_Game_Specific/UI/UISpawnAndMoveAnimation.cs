/*
 * Spawns capped copies of a prefab at a world position converted to canvas units. Each copy is
 * animated by its own coroutine: a curved hop away from the horizontal centre with random jitter,
 * then a slide into the destination's anchor, then destruction. Awake caches camera size and
 * position, so it must run before SpawnAndMove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISpawnAndMoveAnimation : MonoBehaviour
{
    [SerializeField] private RectTransform _prefabToSpawn;
    [SerializeField] private AnimationCurve _initialTrajectory;

    [SerializeField] private RectTransform _destination;
    Vector3 _cameraPosition;
    float _worldToCanvas;
    [SerializeField] private int _capNbrSpawnedObjects = 20;
    
    [SerializeField] private float _moveSpeed = 3500f;

    [SerializeField] private float _initialTrajectoryDuration = .5f;
    [SerializeField] private float _initialTrajectoryRandomRadius = 25f;
    [SerializeField] private float _initialTrajectoryHeight = 100f;
    [SerializeField] private float _initialTrajectoryOffset = 100f;
    [SerializeField] private float _movementTrajectoryDuration = -1f;

    private void Awake()
    {
        float cameraSize = Camera.main.orthographicSize;
        // orthographicSize is half the view height in world units, so this assumes 960 canvas
        // units per half-height. A size of 5 gives 192 canvas units per world unit.
        _worldToCanvas = 960 / cameraSize;
        _cameraPosition = Camera.main.transform.position;
    }

    public void SpawnAndMove(int amount, Vector3 initialPosition, bool useCamera = false)
    {
        // 50 with a cap of 20 spawns 20 objects. Zero or a negative amount spawns none.
        var count = amount <= _capNbrSpawnedObjects ? amount : _capNbrSpawnedObjects;
        
        for(int i = 0; i < count; i++)
        {
            var spawn = Spawn(initialPosition, useCamera);
            StartCoroutine(Move(spawn, _destination));
        }
    }

    RectTransform Spawn(Vector3 targetPosition, bool useCamera = false)
    {
        var spawnedObject = Instantiate(_prefabToSpawn, transform);
        // With useCamera the point is taken relative to the cached camera position, otherwise
        // relative to the world origin.
        var diff = targetPosition - (useCamera ? _cameraPosition : Vector3.zero);
        spawnedObject.anchoredPosition = diff * _worldToCanvas;
        return spawnedObject;
    }

    IEnumerator Move(RectTransform spawnedObject, RectTransform destination)
    {
        float duration = _initialTrajectoryDuration;
        Vector2 position = spawnedObject.anchoredPosition;
        var initialPosition = position;

        var randomOffset = Random.insideUnitCircle * _initialTrajectoryRandomRadius;

        // Objects right of centre hop left and the rest hop right. For example, x = 300 with
        // offset 100 and jitter -10 lands at 190.
        float dstX = initialPosition.x +
                     (position.x > 0 ? -1 : 1) * _initialTrajectoryOffset + randomOffset.x;

        float height = _initialTrajectoryHeight + randomOffset.y;

        // t advances by deltaTime/duration, so the hop lasts about duration seconds. The loop ends
        // early if this object is inactive.
        for (float t = 0; t <= 1 && gameObject.activeInHierarchy; t += Time.deltaTime / duration)
        {
            position.x = Mathf.Lerp(initialPosition.x, dstX, t);
            position.y = initialPosition.y + _initialTrajectory.Evaluate(t) * height;
            spawnedObject.anchoredPosition = position;
            yield return null;
        }

        // After reparenting, anchoredPosition measures the offset from the destination's anchor,
        // which the slide then brings to zero.
        spawnedObject.SetParent(destination);
        
        // 700 units at 3500 per second gives 0.2 s. Any value other than -1 in
        // _movementTrajectoryDuration replaces this.
        duration = spawnedObject.anchoredPosition.magnitude / _moveSpeed;
        if (_movementTrajectoryDuration != -1)
            duration = _movementTrajectoryDuration;

        var src = spawnedObject.anchoredPosition;
        var dst = Vector2.zero;

        // The last frame may stop short of t/duration = 1. The object is destroyed right after
        // either way.
        for(float t = 0; t <= duration; t += Time.deltaTime)
        {
            spawnedObject.anchoredPosition = Vector2.Lerp(src, dst, t / duration);
            yield return null;
        }

        Destroy(spawnedObject.gameObject);
    }
}
