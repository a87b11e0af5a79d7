// Stand-in for the engine's matchmaker (UnityEngine.Networking.Match and .Types): an in-process service whose matches
// live in one static list shared by every NetworkMatch. A request takes effect when it is made; its answer reaches the
// callback on the next frame (a coroutine on the NetworkMatch), as the real service answers later.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
    public enum NodeID : ushort { Invalid = 0 }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        /// <summary>
        /// Every MatchInfo keeps these fixed address, port and relay values, because no matchmaking
        /// or relay server hands out real ones.
        /// </summary>
        public string address { get; internal set; } = "127.0.0.1";
        public int port { get; internal set; } = 7777;
        public int domain { get; internal set; }
        public NetworkID networkId { get; internal set; } = NetworkID.Invalid;
        public NodeID nodeId { get; internal set; } = NodeID.Invalid;
        public bool usingRelay { get; internal set; } = true;
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; internal set; }
        public NodeID hostNodeId { get; internal set; }
        public string name { get; internal set; }
        public int averageEloScore { get; internal set; }
        public int maxSize { get; internal set; }
        public int currentSize { get; internal set; }
        public bool isPrivate { get; internal set; }
    }

    public class NetworkMatch : MonoBehaviour
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);
        class Room { public NetworkID id; public string name, password; public int size, elo, domain; public bool listed; public List<NodeID> members = new(); }
        static readonly List<Room> rooms = new();
        static ulong nextRoom;
        static ushort nextNode;
        internal static void Reset() { rooms.Clear(); nextRoom = 0; nextNode = 0; }

        Coroutine Answer(System.Action callback) => StartCoroutine(Later(callback));
        static IEnumerator Later(System.Action callback) { yield return null; callback(); }
        static Room Find(NetworkID id, int domain) => rooms.FirstOrDefault(r => r.id == id && r.domain == domain);
        static MatchInfo Info(Room r, NodeID node) => new MatchInfo { networkId = r.id, nodeId = node, domain = r.domain };
        Coroutine Fail(BasicResponseDelegate callback, string error) => Answer(() => callback(false, error));

        // A listed match with its creator as the one member.
        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            // publicClientAddress and privateClientAddress are dropped, and a snapshot holds no
            // direct-connect info, unlike the engine's MatchInfoSnapshot, which carries the
            // clients' addresses as directConnectInfos.
            var room = new Room { id = (NetworkID)(++nextRoom), name = matchName, password = matchPassword ?? "", size = (int)matchSize, elo = eloScoreForMatch, domain = requestDomain, listed = matchAdvertise };
            room.members.Add((NodeID)(++nextNode));
            rooms.Add(room);
            MatchInfo info = Info(room, room.members[0]);
            return Answer(() => callback(true, "", info));
        }
        // The listed, not full matches of the domain whose names hold the filter, one page of them.
        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            // eloScoreTarget plays no part, so results come in creation order rather than grouped
            // around the target score as the engine's ListMatches documents; a page past the end
            // gives an empty list.
            var list = rooms.Where(r => r.listed && r.domain == requestDomain && r.members.Count < r.size && (!filterOutPrivateMatchesFromResults || r.password.Length == 0)
                    && r.name.IndexOf(matchNameFilter ?? "", StringComparison.OrdinalIgnoreCase) >= 0)
                .Skip(startPageNumber * resultPageSize).Take(resultPageSize)
                .Select(r => new MatchInfoSnapshot { networkId = r.id, hostNodeId = r.members[0], name = r.name, averageEloScore = r.elo, maxSize = r.size, currentSize = r.members.Count, isPrivate = r.password.Length > 0 })
                .ToList();
            return Answer(() => callback(true, "", list));
        }
        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            Room room = Find(netId, requestDomain);
            string error = room == null ? "Match not found" : room.members.Count >= room.size ? "Match is full" : room.password != (matchPassword ?? "") ? "Wrong password" : null;
            if (error != null) return Answer(() => callback(false, error, null));
            room.members.Add((NodeID)(++nextNode));
            MatchInfo info = Info(room, room.members.Last());
            return Answer(() => callback(true, "", info));
        }
        // The member leaves; a match left with no members is removed.
        public Coroutine DropConnection(NetworkID netId, NodeID dropNodeId, int requestDomain, BasicResponseDelegate callback)
        {
            Room room = Find(netId, requestDomain);
            if (room == null || !room.members.Remove(dropNodeId)) return Fail(callback, "Connection not found");
            if (room.members.Count == 0) rooms.Remove(room);
            return Answer(() => callback(true, ""));
        }
        public Coroutine SetMatchAttributes(NetworkID networkId, bool isListed, int requestDomain, BasicResponseDelegate callback)
        {
            Room room = Find(networkId, requestDomain);
            if (room == null) return Fail(callback, "Match not found");
            room.listed = isListed;
            return Answer(() => callback(true, ""));
        }
        public Coroutine DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
        {
            Room room = Find(netId, requestDomain);
            if (room == null) return Fail(callback, "Match not found");
            rooms.Remove(room);
            return Answer(() => callback(true, ""));
        }
    }
}
