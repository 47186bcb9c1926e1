/*
 * Creates game objects, components and assets in code and fills their fields through reflection,
 * the way Unity would from saved scene data. Set and Get walk a type's class chain to reach public
 * or private instance fields by name. Add and New first run FillSerialized, which gives null
 * serialized strings, arrays, lists and plain serializable class instances empty values, and then
 * apply the caller's (field, value) pairs through Set; the other helpers make the objects,
 * renderers, clips and lerpers that callers pass as those values, and MicroGame wraps a finished
 * prefab in an asset registered under "Microgames/" plus its name.
 */
using System;
using System.Collections;
using System.Reflection;
using Melnero.MicroGames;
using UnityEngine;

namespace GamePlayer
{
    // Builds in code what Unity's scene and prefab files would hold: objects, components and their serialized fields.
    public static class Build
    {
        /// <summary>
        /// Instance fields of any visibility. The lookups below add DeclaredOnly and climb the base
        /// types themselves, because GetField on a derived type does not return private fields
        /// declared in its base classes.
        /// </summary>
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Sets a serialized field (public or [SerializeField] private) by name, as the inspector would.
        public static void Set(object target, string field, object value)
        {
            // Starts at the runtime type, not the static one, and stops at the first class up the
            // chain that declares the name, so a derived field hides a base field of the same
            // name. A null target fails with NullReferenceException at GetType.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, AnyInstance | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    // FieldInfo.SetValue throws ArgumentException when the value cannot be
                    // assigned to the field's type, so a wrong type surfaces here rather than
                    // later in the game.
                    info.SetValue(target, value);
                    return;
                }
            }
            // Reached only when no class in the chain declares the field, so a misspelt name fails
            // loudly instead of being skipped.
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        /// <summary>
        /// Finds the field the same way as Set. For a reference type the returned object is the one
        /// the field holds, so callers such as Lerper, OnTouch and the event wiring change it in
        /// place; a value-type T must be the field's exact type to unbox, and unboxing a null field
        /// to a value type throws.
        /// </summary>
        public static T Get<T>(object target, string field)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, AnyInstance | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return (T)info.GetValue(target);
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        /// <summary>
        /// Positions are local: under a parent, SetParent with worldPositionStays false followed by
        /// the localPosition assignment puts the object at (x, y, z) from the parent's origin;
        /// without a parent it is a root object at those world coordinates.
        /// </summary>
        public static GameObject Object(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            GameObject gameObject = new GameObject(name);
            // Unity's Object truth test, false for null and for a destroyed Transform; in both
            // cases the object stays at the scene root.
            if (parent)
            {
                gameObject.transform.SetParent(parent, false);
            }
            gameObject.transform.localPosition = new Vector3(x, y, z);
            return gameObject;
        }

        // Adds a component with its serialized fields; like Unity's serializer, empty serialized
        // events, arrays, lists and plain serializable classes are never null.
        public static T Add<T>(GameObject gameObject, params (string field, object value)[] fields) where T : Component
        {
            // On an active object Unity runs the component's Awake and OnEnable inside
            // AddComponent, before any field below is filled or set.
            T component = gameObject.AddComponent<T>();
            FillSerialized(component);
            // Pairs are applied in order, so a repeated field name keeps the last value; an
            // unknown name throws from Set after the component has already been added to the
            // object.
            foreach ((string field, object value) in fields)
            {
                Set(component, field, value);
            }
            return component;
        }

        /// <summary>
        /// The child sits at the parent's local origin, e.g. the Sway child that carries the
        /// suspect's sprite in the court game.
        /// </summary>
        public static T Child<T>(Transform parent, string name, params (string field, object value)[] fields) where T : Component
        {
            return Add<T>(Object(name, parent), fields);
        }

        /// <summary>
        /// Fills null serialized fields on any object, including the plain class instances it
        /// creates itself, since it recurses into them.
        /// </summary>
        public static void FillSerialized(object target)
        {
            // Stops at the first class from the assembly that holds Component, so Unity base
            // classes there such as MonoBehaviour are left alone; for a plain class the walk ends
            // after System.Object, which has no instance fields.
            for (Type type = target.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo info in type.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                {
                    bool serialized = info.IsPublic || info.GetCustomAttribute<SerializeField>() != null;
                    // A field counts as serialized when public or marked SerializeField, and is
                    // skipped when NonSerialized, readonly or already non-null; non-nullable
                    // value-type fields always box to non-null, so numbers, vectors and colors
                    // keep their values and only reference fields are filled.
                    if (!serialized || info.GetCustomAttribute<NonSerializedAttribute>() != null || info.IsInitOnly || info.GetValue(target) != null)
                    {
                        continue;
                    }
                    Type fieldType = info.FieldType;
                    // Order matters: arrays also implement IList, so they must be caught before
                    // the list branch; a type matching none of the branches stays null.
                    if (fieldType == typeof(string))
                    {
                        info.SetValue(target, "");
                    }
                    else if (fieldType.IsArray)
                    {
                        // A zero-length array of the field's element type, e.g. an empty Sprite[]
                        // for a Sprite[] field.
                        info.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
                    }
                    else if (typeof(IList).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
                    {
                        // Needs a concrete list type such as List<T>; an interface or abstract
                        // list type is IsAbstract and so stays null.
                        info.SetValue(target, Activator.CreateInstance(fieldType));
                    }
                    else if (fieldType.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(fieldType)
                        && fieldType.GetCustomAttribute<SerializableAttribute>() != null && !fieldType.IsAbstract && fieldType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        // Only for classes that are not Unity objects, not abstract, marked
                        // Serializable and with a public parameterless constructor (GetConstructor
                        // with EmptyTypes does not see non-public ones); UnityEvent meets all of
                        // these, so event fields come out non-null.
                        object value = Activator.CreateInstance(fieldType);
                        // The nested instance is filled before it is stored, so a serializable
                        // class holding a list or an event arrives with those members already in
                        // place.
                        FillSerialized(value);
                        info.SetValue(target, value);
                    }
                }
            }
        }

        // A serializable nested class of the game (e.g. a private settings class), with its fields.
        public static object New(Type type, params (string field, object value)[] fields)
        {
            // The true flag lets Activator use a non-public parameterless constructor as well; the
            // instance is then filled and given the listed fields the same way Add treats a
            // component.
            object value = Activator.CreateInstance(type, true);
            FillSerialized(value);
            foreach ((string field, object fieldValue) in fields)
            {
                Set(value, field, fieldValue);
            }
            return value;
        }

        // Named sounds: a SoundManagerScript whose children are AudioSources named after each sound, with blank clips.
        public static SoundManagerScript Sounds(Transform parent, params string[] names)
        {
            // The child sources are created before SoundManagerScript is added, so they already
            // exist when it arrives; every clip is half a second long, and a repeated name makes
            // two children of that name.
            GameObject root = Object("Sounds", parent);
            foreach (string name in names)
            {
                Sound(root.transform, name, 0.5f);
            }
            return Add<SoundManagerScript>(root);
        }

        /// <summary>
        /// The object and its clip carry the same name, so a source can be found by either.
        /// </summary>
        public static AudioSource Sound(Transform parent, string name, float length)
        {
            AudioSource source = Object(name, parent).AddComponent<AudioSource>();
            source.clip = Clip(name, length);
            return source;
        }

        public static AudioClip Clip(string name, float length)
        {
            // Mono at 1000 samples per second, so length is in seconds: 0.5 gives 500 samples. The
            // cast truncates and the floor is 1 sample, so zero, negative or tiny lengths such as
            // 0.0019 (1.9 samples) all give 1.
            return AudioClip.Create(name, Mathf.Max(1, (int)(length * 1000)), 1, 1000, false);
        }

        public static Sprite Sprite()
        {
            // Each call makes its own 4 by 4 texture, so no two sprites share one. With
            // Sprite.Create's default of 100 pixels per unit the sprite is 0.04 units square,
            // pivoted at its centre.
            Texture2D texture = new Texture2D(4, 4);
            return UnityEngine.Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        }

        public static SpriteRenderer Renderer(GameObject gameObject)
        {
            // Each renderer gets a fresh sprite from Sprite(), so objects built through this
            // helper never share one.
            SpriteRenderer renderer = gameObject.AddComponent<SpriteRenderer>();
            renderer.sprite = Sprite();
            return renderer;
        }

        // A TransformLerper on the object (its own start is the node "default") with named nodes to move to.
        public static TransformLerper Lerper(GameObject gameObject, float defaultSpeed, float nodeSpeed, params (string node, Transform target)[] nodes)
        {
            // _defaultLerpSpeed is set through Add, whose FillSerialized has already made _nodes
            // an empty list when its type is a concrete list.
            TransformLerper lerper = Add<TransformLerper>(gameObject, ("_defaultLerpSpeed", defaultSpeed));
            // TransformLerpNode is private, so it is found by name; Activator.CreateInstance with
            // arguments uses public constructors only, so the node type needs one taking the node
            // name, the target Transform and the speed, in that order.
            Type nodeType = typeof(TransformLerper).GetNestedType("TransformLerpNode", BindingFlags.NonPublic);
            foreach ((string node, Transform target) in nodes)
            {
                // Nodes are appended in the order given, all with the same nodeSpeed.
                Get<IList>(lerper, "_nodes").Add(Activator.CreateInstance(nodeType, node, target, nodeSpeed));
            }
            return lerper;
        }

        public static CameraTarget Target(string name, Transform parent, float x, float y, float z)
        {
            // The object is placed before CameraTarget is added, so the component starts at its
            // final position under the parent.
            return Object(name, parent, x, y, z).AddComponent<CameraTarget>();
        }

        // A MicroGame asset, named as the game's save keys expect, added where the microgame tester finds it.
        public static MicroGame MicroGame(string name, GameObject prefab, Action<MicroGame> settings)
        {
            // The three texts start empty so a settings callback that sets only some of them
            // leaves none null; settings runs before registration, so the registered asset is
            // already configured, under a key such as "Microgames/Interrogate".
            MicroGame microGame = ScriptableObject.CreateInstance<MicroGame>();
            microGame.name = name;
            microGame.Prefab = prefab;
            microGame.WinText = "";
            microGame.LoseText = "";
            microGame.ExitText = "";
            settings(microGame);
            Resources.Add("Microgames/" + name, microGame);
            return microGame;
        }
    }
}
