using System;
using System.IO;
using System.Linq;
using Cores;
using Entities;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The game's singletons and the engine loop are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test plays a fresh scene of the example host through its typed commands.
    /// </summary>
    public abstract class PlayTest
    {
        readonly Host host = new();
        readonly StringWriter output = new();

        protected PlayTest() => Console.SetOut(output);

        protected string Log => output.ToString();
        protected string Screen => host.Show();
        protected static BattleProgress Battle => TDGame.Battle;

        protected void Do(params string[] commands)
        {
            foreach (var command in commands) host.Do(command);
        }

        protected static Entity[] Units(string id) => Object.FindObjectsOfType<Entity>().Where(unit => unit.ID == id).ToArray();
        protected static Entity Unit(string id) => Units(id).Single();
        protected static float Distance(Entity unit, Vector2 point) => Vector2.Distance(unit.transform.position, point);

        protected static void KillMonsters()
        {
            foreach (var monster in Battle.Monsters.ToList()) monster.TakeDamage(10000);
        }
    }
}
