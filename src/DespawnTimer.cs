using System.Collections;
using UnityEngine;

/// <summary>
/// Returns this pooled object to the pool a set time after it is enabled. Kill returns it at once.
/// </summary>
public class DespawnTimer : MonoBehaviour
{
    [SerializeField] private float duration = 1f;

    private void OnEnable()
    {
        StartCoroutine(DespawnAfterDuration());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator DespawnAfterDuration()
    {
        yield return new WaitForSeconds(duration);
        Kill();
    }

    public void Kill()
    {
        StopAllCoroutines();
        PoolManager.Despawn(transform);
    }
}
