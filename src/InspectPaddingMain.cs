/*
 * Prints, for each selected unmanaged struct, its size, the offset and size of each instance
 * field, and the unused byte ranges between the fields. inspectPaddingMain checks every requested
 * name against the fixed type list. It then measures each type by running small generated IL
 * methods, marks the bytes each field covers, turns every run of uncovered bytes into a padding
 * row, and logs all rows sorted by offset.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

// `-- inspect_padding [TYPE...]`: size, field offsets and padding of the world's unmanaged structs.
public static class InspectPaddingMain
{
    static readonly Type[] types = {
        typeof(Prop), typeof(PropData), typeof(Node), typeof(ConnectionPoint), typeof(PointPrototype), typeof(SlabHeader),
        typeof(PropHandle), typeof(NodeHandle), typeof(ConnectionPointHandle), typeof(WorldData), typeof(Inventory),
        typeof(ResearchData), typeof(PlayerSlots), typeof(PlayerData), typeof(NetUid), typeof(Vec3f),
    };

    // Runs `sizeof t` or `&x.f - &x` as IL: the runtime's own layout, bools included.
    static int measure(Type t, FieldInfo f = null)
    {
        // The last argument skips visibility checks so the IL can take addresses of private
        // fields; the method is attached to this module.
        var m = new DynamicMethod("measure", typeof(int), Type.EmptyTypes, typeof(InspectPaddingMain).Module, true);
        var il = m.GetILGenerator();
        if (f == null)
            il.Emit(OpCodes.Sizeof, t);
        else
        {
            // With f given, the IL takes the address of field f in a default local of type t and
            // subtracts the local's own address, which gives the field's byte offset; Conv_I4
            // narrows that native-int difference to the int the method returns.
            var local = il.DeclareLocal(t);
            il.Emit(OpCodes.Ldloca, local);
            il.Emit(OpCodes.Ldflda, f);
            il.Emit(OpCodes.Ldloca, local);
            il.Emit(OpCodes.Sub);
            il.Emit(OpCodes.Conv_I4);
        }
        il.Emit(OpCodes.Ret);
        return (int) m.Invoke(null, null);
    }

    public static void inspectPaddingMain(string[] names)
    {
        // Any unknown name throws before anything is printed, and an empty name list selects every
        // type.
        foreach (string name in names)
            if (!types.Any(t => t.Name == name))
                throw new Exception("unknown type: " + name);

        foreach (Type t in types.Where(t => names.Length == 0 || names.Contains(t.Name)))
        {
            int size = measure(t);
            var rows = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(f => (offset: measure(t, f), size: measure(f.FieldType), name: $"{f.Name} ({f.FieldType.Name})")).ToList();
            // One flag per byte of the struct. A field that is itself a struct is marked whole, so
            // any padding inside it counts as used here.
            var used = new bool[size];
            foreach (var r in rows)
                for (int i = r.offset; i < r.offset + r.size; ++i)
                    used[i] = true;
            // Example: used = [T,F,F,T] gives one padding row (1, 2). The inner loop leaves i on
            // the next used byte, and the outer ++i then steps past that byte, which is covered
            // anyway.
            for (int i = 0; i < size; ++i)
            {
                int start = i;
                while (i < size && !used[i])
                    ++i;
                if (i > start)
                    rows.Add((start, i - start, "padding"));
            }
            Debug.Log($"{t.Name}: {size} bytes");
            foreach (var r in rows.OrderBy(r => r.offset))
                Debug.Log($"  {r.offset,4} {r.size,4}  {r.name}");
            Debug.Log($"  padding: {used.Count(u => !u)} bytes");
        }
    }
}
