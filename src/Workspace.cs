/*
 * Destroys its own GameObject immediately when it awakes.
 */
using UnityEngine;

public class Workspace : MonoBehaviour
{
  void Awake()
  {
    DestroyImmediate(gameObject);

  }
}
