// Stand-in for MonoMod's generated hook events (On.*, IL.*) and MonoMod.Cil's IL cursor, handing
// the patching on to Harmony: an On hook runs in a prefix, an IL hook in a transpiler.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using MonoMod.Cil;

namespace MonoMod.Cil
{
    internal static class HookGen
    {
        private static readonly Harmony harmony = new Harmony("stubs.hookgen");
        private static readonly Dictionary<MethodBase, Action<object>> hooks = new Dictionary<MethodBase, Action<object>>();
        private static readonly Dictionary<MethodBase, ILContext.Manipulator> manipulators = new Dictionary<MethodBase, ILContext.Manipulator>();

        // Set by orig so that the prefix lets the method's own body run once.
        [ThreadStatic]
        private static bool inOrig;

        // wrap takes the hooks added so far, as orig, and gives the new hook that calls them.
        internal static void On(Type type, string name, Func<Action<object>, Action<object>> wrap)
        {
            MethodInfo method = AccessTools.Method(type, name);
            if (!hooks.TryGetValue(method, out Action<object> orig))
            {
                orig = self =>
                {
                    inOrig = true;
                    method.Invoke(self, null);
                };
                harmony.Patch(method, prefix: new HarmonyMethod(typeof(HookGen), nameof(Prefix)));
            }
            hooks[method] = wrap(orig);
        }

        internal static void IL(Type type, string name, ILContext.Manipulator manipulator)
        {
            MethodInfo method = AccessTools.Method(type, name);
            // The transpiler is patched in once; later manipulators join it and the method is patched anew.
            bool first = !manipulators.TryGetValue(method, out ILContext.Manipulator added);
            manipulators[method] = added + manipulator;
            harmony.Patch(method, transpiler: first ? new HarmonyMethod(typeof(HookGen), nameof(Transpiler)) : null);
        }

        private static bool Prefix(object __instance, MethodBase __originalMethod)
        {
            if (inOrig)
            {
                inOrig = false;
                return true;
            }
            hooks[__originalMethod](__instance);
            return false;
        }

        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, ILGenerator generator, MethodBase original)
        {
            ILContext il = new ILContext { Instrs = instructions.ToList(), Generator = generator };
            manipulators[original](il);
            return il.Instrs;
        }
    }

    public class ILContext
    {
        public delegate void Manipulator(ILContext il);

        internal List<CodeInstruction> Instrs;
        internal ILGenerator Generator;
    }

    public class ILLabel
    {
        internal Label Target;
    }

    public class ILCursor
    {
        // Cecil's opcodes share their values with System.Reflection.Emit's.
        private static readonly Dictionary<short, OpCode> opcodes = typeof(OpCodes).GetFields()
            .Select(field => (OpCode)field.GetValue(null)).ToDictionary(opcode => opcode.Value);
        private readonly ILContext context;

        public ILCursor(ILContext context)
        {
            this.context = context;
        }

        public int Index { get; set; }

        /// <summary>
        /// The predicates here take Harmony's CodeInstruction, where MonoMod's ILCursor matches
        /// Mono.Cecil instructions; the Match extensions below take CodeInstruction for the same
        /// reason.
        /// </summary>
        public bool TryGotoNext(params Func<CodeInstruction, bool>[] predicates)
        {
            List<CodeInstruction> instrs = context.Instrs;
            for (int start = Index; start + predicates.Length <= instrs.Count; start++)
            {
                if (predicates.Select((match, k) => match(instrs[start + k])).All(matched => matched))
                {
                    Index = start;
                    return true;
                }
            }
            return false;
        }

        // The label stays on the instruction at Index, so code later inserted before it is skipped.
        public ILLabel MarkLabel()
        {
            ILLabel label = new ILLabel { Target = context.Generator.DefineLabel() };
            context.Instrs[Index].labels.Add(label.Target);
            return label;
        }

        public void Emit(Mono.Cecil.Cil.OpCode opcode, object operand = null)
        {
            // Unlike MonoMod, whose cursor writes Cecil instructions into the method body, this
            // stub converts the opcode to its System.Reflection.Emit twin and an ILLabel operand
            // to its Harmony label, then inserts a CodeInstruction for the transpiler to return.
            Emit(new CodeInstruction(opcodes[opcode.Value], operand is ILLabel label ? label.Target : operand));
        }

        public void EmitDelegate<T>(T del) where T : Delegate => Emit(CodeInstruction.CallClosure(del));

        public void Remove() => context.Instrs.RemoveAt(Index);

        private void Emit(CodeInstruction instruction) => context.Instrs.Insert(Index++, instruction);
    }

    public static class ILPatternMatchingExt
    {
        public static bool MatchLdarg(this CodeInstruction instr, int index) => instr.IsLdarg(index);

        public static bool MatchLdfld<T>(this CodeInstruction instr, string name) => Match<T>(instr, OpCodes.Ldfld, name);

        public static bool MatchStfld<T>(this CodeInstruction instr, string name) => Match<T>(instr, OpCodes.Stfld, name);

        public static bool MatchLdsfld<T>(this CodeInstruction instr, string name) => Match<T>(instr, OpCodes.Ldsfld, name);

        public static bool MatchCall<T>(this CodeInstruction instr, string name) => Match<T>(instr, OpCodes.Call, name);

        public static bool MatchLdcR4(this CodeInstruction instr, float value) => instr.opcode == OpCodes.Ldc_R4 && instr.LoadsConstant(value);

        public static bool MatchLdcI4(this CodeInstruction instr, int value) => instr.LoadsConstant(value);

        public static bool MatchStloc(this CodeInstruction instr, int index) => instr.IsStloc() && instr.LocalIndex() == index;

        public static bool MatchAdd(this CodeInstruction instr) => instr.opcode == OpCodes.Add;

        public static bool MatchSub(this CodeInstruction instr) => instr.opcode == OpCodes.Sub;

        // Fields and methods match by opcode, declaring type and name.
        private static bool Match<T>(CodeInstruction instr, OpCode opcode, string name) =>
            instr.opcode == opcode && instr.operand is MemberInfo member && member.DeclaringType == typeof(T) && member.Name == name;
    }
}

namespace On
{
    public class Player
    {
        public delegate void orig_ClassMechanicsSaint(global::Player self);
        public delegate void hook_ClassMechanicsSaint(orig_ClassMechanicsSaint orig, global::Player self);

        public static event hook_ClassMechanicsSaint ClassMechanicsSaint
        {
            add => HookGen.On(typeof(global::Player), nameof(ClassMechanicsSaint), orig => self => value(player => orig(player), (global::Player)self));
            // Taking a hook off throws in this stub, unlike MonoMod, where -= undoes the hook, so
            // a hook added here stays for the life of the process.
            remove => throw new NotSupportedException();
        }
    }

    public class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);

        public static event hook_OnModsInit OnModsInit
        {
            add => HookGen.On(typeof(global::RainWorld), nameof(OnModsInit), orig => self => value(rainWorld => orig(rainWorld), (global::RainWorld)self));
            remove => throw new NotSupportedException();
        }
    }
}

namespace IL
{
    public class Player
    {
        public static event ILContext.Manipulator ClassMechanicsSaint
        {
            add => HookGen.IL(typeof(global::Player), nameof(ClassMechanicsSaint), value);
            // Removing a manipulator throws here as well, where MonoMod would take the IL change
            // back out.
            remove => throw new NotSupportedException();
        }
    }
}
