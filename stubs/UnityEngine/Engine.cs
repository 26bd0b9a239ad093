// Stand-in for the rest of the Unity engine that the scripts call, not Unity's code: logging, maths,
// the data folder, colours, the lamp's animator and the power map's plain stand-ins for the
// renderer (shaders, textures, materials), which draw nothing; a ComputeBuffer keeps its values.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Exp(float power) { return (float)Math.Exp(power); }
        public static float Log(float f) { return (float)Math.Log(f); }
    }

    public static class Application
    {
        /// <summary>The folder Assets under the working directory, unless a host or a test points it elsewhere.</summary>
        public static string dataPath { get; set; } = Path.GetFullPath("Assets");
    }

    public record struct Color(float r, float g, float b)
    {
        public static Color white { get { return new Color(1f, 1f, 1f); } }
    }

    public record struct Vector2(float x, float y);

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        float normalizedTime;

        /// <summary>The last trigger set, so that a host can show the state the animation is in.</summary>
        public string lastTrigger { get; private set; }

        public void SetTrigger(string name)
        {
            lastTrigger = name;
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            this.normalizedTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { normalizedTime = normalizedTime };
        }
    }

    public class Texture : Object
    {
        public int width { get; set; }
    }

    public enum RenderTextureFormat
    {
        ARGB32,
    }

    public class RenderTexture : Texture
    {
        public bool enableRandomWrite { get; set; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
        }

        public bool Create() { return true; }
        public void Release() { }
    }

    public class ComputeShader : Object
    {
        public int FindKernel(string name) { return 0; }
        public void SetTexture(int kernelIndex, string name, Texture texture) { }
        public void SetInt(string name, int value) { }
        public void SetFloat(string name, float value) { }
        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) { }
        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) { }
    }

    public class ComputeBuffer
    {
        readonly int count;
        Array data;

        public ComputeBuffer(int count, int stride)
        {
            this.count = count;
        }

        /// <summary>As in Unity, more values than the buffer holds are refused.</summary>
        public void SetData(Array data)
        {
            if (data.Length > count) throw new ArgumentException("SetData: " + data.Length + " values for a buffer of " + count);
            this.data = (Array)data.Clone();
        }

        public void GetData(Array data)
        {
            Array.Copy(this.data, data, this.data.Length);
        }

        public void Release() { }
    }

    public class Material : Object
    {
        public void SetTexture(string name, Texture value) { }
    }

    public class MeshRenderer : Component
    {
        public Material material { get; } = new Material();
    }
}
