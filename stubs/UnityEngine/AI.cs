// Stand-in for the engine's navigation (UnityEngine.AI): a NavMeshAgent moves its transform straight toward its
// destination at its speed each frame, stopping within stoppingDistance, and turns to face the way it goes;
// NavMeshObstacle is a flag; NavMesh answers area indices from a table of names.
using System;
using System.Collections.Generic;
namespace UnityEngine.AI;

public class NavMeshAgent : Behaviour
{
    public float speed = 3.5f, angularSpeed = 120f, stoppingDistance;
    public int avoidancePriority = 50, areaMask = NavMesh.AllAreas;
    public bool updatePosition = true, updateRotation = true;
    [NonSerialized] Dictionary<int, float> areaCosts = new();
    [NonSerialized] Vector3 target;
    public bool hasPath { get; private set; }
    public bool pathPending => false;
    public bool isStopped { get; set; }
    public Vector3 velocity { get; private set; }
    public bool isOnNavMesh => isActiveAndEnabled;
    public Vector3 destination { get => hasPath ? target : transform.position; set => SetDestination(value); }
    public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;

    public bool SetDestination(Vector3 target)
    {
        if (!isActiveAndEnabled) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
        this.target = target;
        return hasPath = true;
    }
    public void ResetPath() => hasPath = false;
    public void Stop() => isStopped = true;
    public void Resume() => isStopped = false;
    public bool Warp(Vector3 newPosition) { transform.position = newPosition; hasPath = false; return true; }
    public void SetAreaCost(int areaIndex, float areaCost) => areaCosts[areaIndex] = areaCost;
    public float GetAreaCost(int areaIndex) => areaCosts.TryGetValue(areaIndex, out float c) ? c : 1f;

    internal override void EngineUpdate()
    {
        Vector3 to = target - transform.position;
        float travel = hasPath && !isStopped ? Math.Min(speed * Time.deltaTime, to.magnitude - stoppingDistance) : 0f;
        velocity = travel > 0f ? to.normalized * travel / Time.deltaTime : Vector3.zero;
        if (travel <= 0f) return;
        if (updatePosition) transform.position += to.normalized * travel;
        Vector3 flat = new(to.x, 0f, to.z);
        if (updateRotation && flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * Time.deltaTime);
    }
}

public class NavMeshObstacle : Behaviour
{
    public bool carving;
}

public static class NavMesh
{
    public const int AllAreas = -1;
    // The built-in areas; any other name gets the next free index (up to 32).
    static readonly List<string> areas = new() { "Walkable", "Not Walkable", "Jump" };
    public static int GetAreaFromName(string areaName)
    {
        if (!areas.Contains(areaName) && areas.Count < 32) areas.Add(areaName);
        return areas.IndexOf(areaName);
    }
}
