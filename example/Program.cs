// The host's part: BepInEx enables the plug-in, the game starts its mods and opens the options
// page, then plays frames of an ascended Saint aiming at a creature with the mouse.
using System;
using System.Linq;
using Menu.Remix.MixedUI;
using MoreSlugcats;
using MouseSaint;
using UnityEngine;

new MouseSaintPlugin().OnEnable();
new RainWorld().OnModsInit();
OptionInterface options = MachineConnector.GetRegisteredOI("allaren.2");
options.Initialize();
foreach (OpCheckBox box in options.Tabs[0].items.OfType<OpCheckBox>())
{
    box.cfg.Value = args.Contains(box.cfg.key);
    Console.WriteLine($"{box.cfg.key} = {box.cfg.Value}: {box.description}");
}

Room room = new Room { game = new RainWorldGame { cameras = new[] { new RoomCamera { pos = new Vector2(300f, 100f) } } } };
Player saint = new Player(room, new Vector2(500f, 200f)) { SlugCatClass = MoreSlugcatsEnums.SlugcatStatsName.Saint, monkAscension = true, godTimer = 100f };
Creature creature = new Creature(room, new Vector2(1000f, 300f));
Futile.mousePosition = creature.mainBodyChunk.pos - room.game.cameras[0].pos;
Input.mouseButtons[1] = true;
for (int frame = 1; !creature.dead && saint.monkAscension; frame++)
{
    Input.mouseButtons[0] = frame > 3;
    saint.input[0] = default;
    saint.ClassMechanicsSaint();
    Console.WriteLine($"frame {frame}: burst ({saint.burstX}, {saint.burstY}) killFac {saint.killFac} godTimer {saint.godTimer} sounds [{string.Join(", ", room.played)}] dead {creature.dead}");
    room.played.Clear();
}
