// Stand-in for Spine (spine-csharp runtime): plain stand-in. The skeleton data is missing art, so
// any animation, skin or slot name is found; an animation lasts zero seconds and has no events.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A list whose backing array is open to callers, as Spine's own is.</summary>
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items;
        public int Count;

        public ExposedList() : this(4) { }

        public ExposedList(int capacity)
        {
            Items = new T[Math.Max(capacity, 0)];
        }

        public void Clear(bool clearArray = true)
        {
            if (clearArray) Array.Clear(Items, 0, Items.Length);
            Count = 0;
        }

        /// <summary>Sets Count to newSize; new slots hold default values.</summary>
        public ExposedList<T> Resize(int newSize)
        {
            EnsureCapacity(newSize);
            if (newSize < Count) Array.Clear(Items, newSize, Count - newSize);
            Count = newSize;
            return this;
        }

        public void EnsureCapacity(int min)
        {
            if (Items.Length >= min) return;
            int size = Math.Max(Math.Max(Items.Length * 2, 4), min);
            Array.Resize(ref Items, size);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return Items[i];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Animation
    {
        internal Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }
        public float Duration { get; }

        public override string ToString() { return Name; }
    }

    public class EventData
    {
        internal EventData(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() { return Name; }
    }

    public class Event
    {
        internal Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public EventData Data { get; }
        public float Time { get; }
        public override string ToString() { return Data.Name; }
    }

    public class Skin
    {
        internal Skin(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() { return Name; }
    }

    public abstract class Attachment
    {
        protected Attachment(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() { return Name; }
    }

    public class RegionAttachment : Attachment
    {
        public RegionAttachment(string name) : base(name) { }
    }

    public class Bone
    {
        internal Bone(string name) { Name = name; }
        public string Name { get; }
        /// <summary>Local position; the setup pose is the origin, since the data is absent.</summary>
        public float X { get; set; }
        public float Y { get; set; }

        internal void SetToSetupPose()
        {
            X = 0;
            Y = 0;
        }
    }

    public class Slot
    {
        internal Slot(string name, Bone bone)
        {
            Name = name;
            Bone = bone;
        }

        public string Name { get; }
        public Bone Bone { get; }
        public Attachment Attachment { get; set; }
    }

    /// <summary>
    /// Skeleton data without its art: every animation and skin name is found. Animations are made
    /// on first request (zero seconds, no events) and kept per name.
    /// </summary>
    public class SkeletonData
    {
        private readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        private readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

        internal SkeletonData(string name) { Name = name; }

        public string Name { get; }

        public Animation FindAnimation(string animationName)
        {
            if (string.IsNullOrEmpty(animationName)) return null;
            if (!animations.TryGetValue(animationName, out var animation))
            {
                animation = new Animation(animationName, 0);
                animations.Add(animationName, animation);
            }
            return animation;
        }

        public Skin FindSkin(string skinName)
        {
            if (string.IsNullOrEmpty(skinName)) return null;
            if (!skins.TryGetValue(skinName, out var skin))
            {
                skin = new Skin(skinName);
                skins.Add(skinName, skin);
            }
            return skin;
        }
    }

    public class Skeleton
    {
        private readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();

        public Skeleton(SkeletonData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public SkeletonData Data { get; }
        public Skin Skin { get; set; }
        public float ScaleX { get; set; } = 1;

        public void SetToSetupPose()
        {
            SetBonesToSetupPose();
            SetSlotsToSetupPose();
        }

        public void SetBonesToSetupPose()
        {
            foreach (var slot in slots.Values) slot.Bone.SetToSetupPose();
        }

        /// <summary>The setup pose has no attachments (the art is absent).</summary>
        public void SetSlotsToSetupPose()
        {
            foreach (var slot in slots.Values) slot.Attachment = null;
        }

        public void SetSkin(string skinName)
        {
            var skin = Data.FindSkin(skinName);
            if (skin == null) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
            SetSkin(skin);
        }

        public void SetSkin(Skin newSkin)
        {
            Skin = newSkin;
        }

        /// <summary>Any slot name is found; each slot has a bone of the same name.</summary>
        public Slot FindSlot(string slotName)
        {
            if (string.IsNullOrEmpty(slotName)) return null;
            if (!slots.TryGetValue(slotName, out var slot))
            {
                slot = new Slot(slotName, new Bone(slotName));
                slots.Add(slotName, slot);
            }
            return slot;
        }
    }
}
