/*
 * Stand-in for MonoMod.RuntimeDetour's Hook, handed on to Lib.Harmony: every call of the detoured
 * instance method runs the target instead, which gets a delegate that runs the original, then the
 * instance and the arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour {
    public class Hook {
        private static readonly Harmony Harmony = new Harmony("MonoMod.RuntimeDetour.Hook");
        private static readonly Dictionary<MethodBase, Delegate> Targets = new Dictionary<MethodBase, Delegate>();
        // Lets the next call of a detoured method on this thread run the original.
        [ThreadStatic]
        private static bool passThrough;

        public Hook(MethodBase from, Delegate to) {
            if (!Targets.ContainsKey(from))
                Harmony.Patch(from, new HarmonyMethod(typeof(Hook).GetMethod(nameof(Prefix),
                    BindingFlags.Static | BindingFlags.NonPublic)));
            Targets[from] = to;
        }

        private static bool Prefix(MethodBase __originalMethod, object __instance, object[] __args,
            ref object __result) {
            if (passThrough) {
                passThrough = false;
                return true;
            }
            Delegate to = Targets[__originalMethod];
            Delegate orig = Orig(__originalMethod, to.Method.GetParameters()[0].ParameterType);
            __result = to.DynamicInvoke(new object[] { orig, __instance }.Concat(__args).ToArray());
            return false;
        }

        // Builds a delegate of the given type that runs the original method on its first argument.
        private static Delegate Orig(MethodBase method, Type type) {
            MethodInfo invoke = type.GetMethod("Invoke");
            ParameterExpression[] parameters = invoke.GetParameters()
                .Select(parameter => Expression.Parameter(parameter.ParameterType)).ToArray();
            Expression call = Expression.Call(typeof(Hook).GetMethod(nameof(CallOriginal),
                    BindingFlags.Static | BindingFlags.NonPublic), Expression.Constant(method),
                Expression.Convert(parameters[0], typeof(object)), Expression.NewArrayInit(typeof(object),
                    parameters.Skip(1).Select(parameter => Expression.Convert(parameter, typeof(object)))));
            return Expression.Lambda(type, Expression.Convert(call, invoke.ReturnType), parameters).Compile();
        }

        private static object CallOriginal(MethodBase method, object instance, object[] args) {
            passThrough = true;
            return method.Invoke(instance, args);
        }
    }
}
