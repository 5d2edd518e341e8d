// Stand-in for the game: a room of creatures with a camera and a record of the sounds played,
// and the Saint's ascension, written from what the mod's hooks match and set.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RWCustom;
using UnityEngine;

public class SoundID
{
    // The values registered so far, as the game's extensible enums keep them.
    public static readonly HashSet<string> values = new HashSet<string>();
    public static readonly SoundID SS_AI_Give_The_Mark_Boom = new SoundID("SS_AI_Give_The_Mark_Boom", true);
    public readonly string value;

    public SoundID(string value, bool register)
    {
        this.value = value;
        if (register)
            values.Add(value);
    }

    public void Unregister() => values.Remove(value);

    public override string ToString() => value;
}

public class SlugcatStats
{
    public class Name
    {
    }
}

namespace MoreSlugcats
{
    public static class MoreSlugcatsEnums
    {
        public static class SlugcatStatsName
        {
            public static readonly SlugcatStats.Name Saint = new SlugcatStats.Name();
        }
    }
}

namespace RWCustom
{
    public static class Custom
    {
        public static float Dist(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }
}

public static class Futile
{
    // The mouse's position on the screen, set by the host.
    public static Vector2 mousePosition;
}

public class RainWorld
{
    // Small enough to be inlined, which would keep the mod's hook from running.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnModsInit()
    {
    }
}

public class RainWorldGame
{
    public RoomCamera[] cameras;
}

public class RoomCamera
{
    public Vector2 pos;
}

public class Room
{
    public RainWorldGame game;
    public readonly List<Creature> creatures = new List<Creature>();
    public readonly List<SoundID> played = new List<SoundID>();

    public void PlaySound(SoundID soundId, float pan, float vol, float pitch) => played.Add(soundId);

    public void PlaySound(SoundID soundId, BodyChunk chunk, bool loop, float vol, float pitch) => played.Add(soundId);
}

public class UpdatableAndDeletable
{
    public Room room;
}

public class PhysicalObject : UpdatableAndDeletable
{
    public BodyChunk[] bodyChunks;
}

public class BodyChunk
{
    public Vector2 pos;
    public float rad = 10f;
}

public class Creature : PhysicalObject
{
    public bool dead;

    // A creature of one chunk at pos, put in the room.
    public Creature(Room room, Vector2 pos)
    {
        this.room = room;
        bodyChunks = new[] { new BodyChunk { pos = pos } };
        room.creatures.Add(this);
    }

    public BodyChunk mainBodyChunk => bodyChunks[0];
}

public struct InputPackage
{
    public bool thrw;
}

public class Player : Creature
{
    public SlugcatStats.Name SlugCatClass;
    public bool isNPC;
    public bool monkAscension;
    public InputPackage[] input = new InputPackage[1];
    public float burstX;
    public float burstY;
    public float killFac;
    public float godTimer;

    public Player(Room room, Vector2 pos) : base(room, pos)
    {
    }

    // The ascension: the god timer drains, throw charges the burst, and at full charge it pops at
    // head + (burstX, burstY + 60), killing the creatures around that point.
    public void ClassMechanicsSaint()
    {
        // Declared up front so that reach, popAt and radii take locals 7 to 9, as the mod's IL hook
        // expects; each patched statement follows another of its block, so no branch lands on it.
        Vector2 head, point;
        float scale, distance;
        int i;
        Creature other;
        BodyChunk chunk;
        if (!monkAscension)
            return;
        head = bodyChunks[0].pos;
        godTimer -= 1f;
        monkAscension = godTimer > 0f;
        float reach = 400f;
        float popAt = 1f;
        float radii = 2f;
        if (input[0].thrw)
        {
            // The burst offset is pulled back to the reach.
            scale = Math.Min(1f, reach / Custom.Dist(default, new Vector2(burstX, burstY)));
            burstX *= scale;
            burstY *= scale;
            killFac += 0.025f;
        }
        else
            killFac = 0f;
        if (killFac >= popAt)
        {
            point = new Vector2(head.x + burstX, head.y + burstY + 60f);
            room.PlaySound(SoundID.SS_AI_Give_The_Mark_Boom, base.mainBodyChunk, false, 1f, 0.5f + godTimer / 1000f);
            for (i = 0; i < room.creatures.Count; i++)
            {
                other = room.creatures[i];
                chunk = other.mainBodyChunk;
                distance = Custom.Dist(chunk.pos, point);
                if (other != this && distance < radii * chunk.rad)
                    other.dead = true;
            }
            killFac = 0f;
        }
    }
}
