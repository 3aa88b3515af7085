// Stand-in for ReactiveUI.Fody's weaver: the setter of each [Reactive] auto-property of a ReactiveObject
// becomes this.RaiseAndSetIfChanged(ref <backing field>, value, "<Name>").
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

public class ModuleWeaver : BaseModuleWeaver
{
    private const string ReactiveAttribute = "ReactiveUI.Fody.Helpers.ReactiveAttribute";

    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "ReactiveUI";
    }

    public override void Execute()
    {
        var raiseAndSetIfChanged = FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions").Methods
            .Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4);

        // Types are woven here only if their base chain reaches ReactiveObject by full name,
        // whereas ReactiveUI.Fody decides by IReactiveObject.
        foreach (var type in ModuleDefinition.GetTypes().Where(IsReactiveObject))
        {
            // Only [Reactive] properties are woven in this stub; ReactiveUI.Fody also weaves
            // [ObservableAsProperty] properties, which are left untouched here.
            foreach (var property in type.Properties.Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == ReactiveAttribute)))
            {
                var field = type.Fields.FirstOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
                if (field == null || property.SetMethod == null)
                {
                    WriteError($"[Reactive] {type.FullName}.{property.Name} is not an auto-property with a setter");
                    continue;
                }

                var method = new GenericInstanceMethod(ModuleDefinition.ImportReference(raiseAndSetIfChanged));
                method.GenericArguments.Add(type);
                method.GenericArguments.Add(property.PropertyType);

                var body = property.SetMethod.Body;
                body.Instructions.Clear();
                var il = body.GetILProcessor();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldflda, field);
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Ldstr, property.Name);
                il.Emit(OpCodes.Call, method);
                il.Emit(OpCodes.Pop);
                il.Emit(OpCodes.Ret);
                WriteInfo($"[Reactive] {type.FullName}.{property.Name} woven");
            }
        }
    }

    private static bool IsReactiveObject(TypeDefinition type)
    {
        for (var baseType = type.BaseType; baseType != null; baseType = baseType.Resolve()?.BaseType)
        {
            if (baseType.FullName == "ReactiveUI.ReactiveObject")
            {
                return true;
            }
        }

        return false;
    }
}
