// Stand-in for the visual state-machine plug-in: the attributes that describe actions and their fields to its editor.
using System;

namespace HutongGames.PlayMaker {
    /// <summary>
    /// ActionCategory takes only a string here, while PlayMaker also accepts its ActionCategory
    /// enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute {
        public readonly string Category;
        public ActionCategoryAttribute(string category) { Category = category; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute {
        public readonly string Text;
        public TooltipAttribute(string text) { Text = text; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ObjectTypeAttribute : Attribute {
        public readonly Type ObjectType;
        public ObjectTypeAttribute(Type objectType) { ObjectType = objectType; }
    }
}
