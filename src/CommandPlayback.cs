using System;
using System.Collections.Generic;
using System.Linq;
using CommandLibrary;

/// <summary>
/// Plays visual commands on lanes. A command starts once no earlier unfinished command blocks one
/// of the lanes it executes on, and holds its blocking lanes until it finishes; commands that block
/// nothing run alongside later ones.
/// </summary>
public class CommandPlayback
{
    [Flags]
    public enum Lane
    {
        None = 0,
        Board = 1 << 0,
        Gems = 1 << 1,
        Abilities = 1 << 2,
        UI = 1 << 3,
        StatusEffect = 1 << 4,
        GameAction = 1 << 5,
        Up = 1 << 6,
        Lane1 = 1 << 7,
        Player = 1 << 8,
        Enemy = 1 << 9,
        Pet1 = 1 << 10,
        Pet2 = 1 << 11,
        Pet3 = 1 << 12,
        HealthPlayer = Player | Pet1 | Pet2 | Pet3,
        HealthEnemy = Enemy,
        Emotes = HealthPlayer | HealthEnemy,
        Any = ~0
    }

    /// <summary>
    /// A queued command. Commands joined to it start when it starts and play one after another.
    /// </summary>
    private class Entry
    {
        public CommandDelegate Command;
        public Lane ExecutingLane;
        public Lane BlockingLane;
        public bool IsStarted;
        public readonly Queue<CommandDelegate> Joined = new Queue<CommandDelegate>();
    }

    private readonly List<Entry> entries = new List<Entry>();

    public void AddBlocking(CommandDelegate command, Lane executingLane, Lane blockingLane)
    {
        entries.Add(new Entry {Command = command, ExecutingLane = executingLane, BlockingLane = blockingLane});
    }

    /// <summary>
    /// Plays the command with the last command queued on the lane, after the commands already
    /// joined to it. With nothing queued on the lane, the command holds the lane itself.
    /// </summary>
    public void Join(CommandDelegate command, Lane executingLane)
    {
        var last = entries.LastOrDefault(entry => (entry.ExecutingLane & executingLane) != 0);
        if (last == null)
        {
            AddBlocking(command, executingLane, executingLane);
            return;
        }

        last.Joined.Enqueue(command);
    }

    public void Update(double deltaTime)
    {
        var blockedLanes = Lane.None;
        foreach (var entry in entries.ToList())
        {
            if ((entry.ExecutingLane & blockedLanes) == 0)
            {
                // A command starting in this update has had no time yet.
                var time = entry.IsStarted ? deltaTime : 0;
                entry.IsStarted = true;
                if (Run(entry, time))
                {
                    entries.Remove(entry);
                    continue;
                }
            }

            blockedLanes |= entry.BlockingLane;
        }
    }

    /// <summary>
    /// Steps the command and the head of its joined queue; true when all of them are done.
    /// </summary>
    private static bool Run(Entry entry, double deltaTime)
    {
        var commandTime = deltaTime;
        if (entry.Command != null && entry.Command(ref commandTime))
        {
            entry.Command = null;
        }

        var joinedTime = deltaTime;
        while (entry.Joined.Count > 0 && entry.Joined.Peek()(ref joinedTime))
        {
            entry.Joined.Dequeue();
        }

        return entry.Command == null && entry.Joined.Count == 0;
    }

    public bool IsLaneDone(Lane lane)
    {
        return entries.All(entry => (entry.ExecutingLane & lane) == 0);
    }

    public bool IsDone()
    {
        return entries.Count == 0;
    }

    public void Clear()
    {
        entries.Clear();
    }
}
