// Stands in for the effect compiler. MonoGame compiles .fx files with mgfxc, which needs Wine
// on Linux; so this program writes Effects/bloomatic, the
// gameplay screens' pause blur, as an already compiled placeholder:
//
//   dotnet run --project stubs/EffectWriter -- src/Content/Effects/bloomatic.xnb
//
// The result is an XNB (DesktopGL, version 5) holding an MGFX effect (version 10, OpenGL
// profile, whose shaders are GLSL text). It draws the sprite unchanged: its one pixel shader
// is the stock SpriteEffect's (texture colour times vertex colour), and its pass has no vertex
// shader, so SpriteBatch's own vertex shader and transform stay bound. It has the parameters
// the screens set - mag and alpha (float), hirange (bool) - which the shader ignores, and one
// technique with one pass. Src/Content/Content.mgcb copies the file into the built content.
//
// Layouts follow MonoGame 3.8.3: Effect.ReadEffect / Shader(GraphicsDevice, BinaryReader) for
// MGFX, ContentManager and EffectReader for the XNB around it.
using System;
using System.IO;
using System.Text;

internal static class Program
{
    // The stock SpriteEffect pixel shader (MonoGame.Framework's SpriteEffect.ogl.mgfxo).
    private const string PixelShader =
        "#ifdef GL_ES\n" +
        "precision mediump float;\n" +
        "precision mediump int;\n" +
        "#endif\n" +
        "\n" +
        "vec4 ps_r0;\n" +
        "uniform sampler2D ps_s0;\n" +
        "varying vec4 vFrontColor;\n" +
        "#define ps_v0 vFrontColor\n" +
        "varying vec4 vTexCoord0;\n" +
        "#define ps_t0 vTexCoord0\n" +
        "#define ps_oC0 gl_FragColor\n" +
        "\n" +
        "void main()\n" +
        "{\n" +
        "\tps_r0 = texture2D(ps_s0, ps_t0.xy);\n" +
        "\tps_r0 = ps_r0 * ps_v0;\n" +
        "\tps_oC0 = ps_r0;\n" +
        "}\n";

    private const int MgfxSignature = 0x5846474D; // "MGFX"
    private const byte MgfxVersion = 10;
    private const byte OpenGLProfile = 0;

    // EffectParameterClass and EffectParameterType values.
    private const byte ClassScalar = 0, ClassObject = 3;
    private const byte TypeBool = 1, TypeSingle = 3, TypeTexture2D = 7;

    private static int Main(string[] args)
    {
        string path = args.Length > 0 ? args[0] : Path.Combine("src", "Content", "Effects", "bloomatic.xnb");
        byte[] effect = Mgfx();
        using var xnb = new MemoryStream();
        using (var w = new BinaryWriter(xnb, Encoding.UTF8, leaveOpen: true))
        {
            w.Write(Encoding.ASCII.GetBytes("XNBd")); // "d": DesktopGL
            w.Write((byte)5);                         // XNB version
            w.Write((byte)0);                         // flags: not compressed
            w.Write(0);                               // file size, set below
            w.Write7BitEncodedInt(1);                 // one type reader
            w.Write("Microsoft.Xna.Framework.Content.EffectReader");
            w.Write(0);                               // its version
            w.Write7BitEncodedInt(0);                 // no shared resources
            w.Write7BitEncodedInt(1);                 // the asset, read by reader 1
            w.Write(effect.Length);
            w.Write(effect);
            w.Seek(6, SeekOrigin.Begin);
            w.Write((int)xnb.Length);
        }
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        File.WriteAllBytes(path, xnb.ToArray());
        Console.WriteLine($"wrote {path} ({xnb.Length} bytes)");
        return 0;
    }

    private static byte[] Mgfx()
    {
        using var body = new MemoryStream();
        using (var w = new BinaryWriter(body, Encoding.UTF8, leaveOpen: true))
        {
            w.Write(0);                        // constant buffers: none

            w.Write(1);                        // shaders: the pixel shader
            byte[] glsl = Encoding.ASCII.GetBytes(PixelShader);
            w.Write(false);                    // not a vertex shader
            w.Write(glsl.Length);
            w.Write(glsl);
            w.Write((byte)1);                  // samplers: one
            w.Write((byte)0);                  //   SamplerType.Sampler2D
            w.Write((byte)0);                  //   texture slot
            w.Write((byte)0);                  //   sampler slot
            w.Write(false);                    //   no sampler state of its own
            w.Write("ps_s0");                  //   GLSL uniform name
            w.Write((byte)0);                  //   parameter 0, Texture
            w.Write((byte)0);                  // constant buffers used: none
            w.Write((byte)0);                  // vertex attributes: none

            w.Write(4);                        // parameters
            Parameter(w, ClassObject, TypeTexture2D, "Texture", 0, 0);
            Parameter(w, ClassScalar, TypeSingle, "mag", 1, 1);
            Parameter(w, ClassScalar, TypeSingle, "alpha", 1, 1);
            Parameter(w, ClassScalar, TypeBool, "hirange", 1, 1);

            w.Write(1);                        // techniques
            w.Write("Bloomatic");
            w.Write(0);                        //   annotations
            w.Write(1);                        //   passes
            w.Write("Pass0");
            w.Write(0);                        //     annotations
            w.Write(-1);                       //     vertex shader: none, SpriteBatch's stays
            w.Write(0);                        //     pixel shader 0
            w.Write(false);                    //     no blend state
            w.Write(false);                    //     no depth-stencil state
            w.Write(false);                    //     no rasterizer state

            w.Write(MgfxSignature);            // closing signature
        }
        byte[] bodyBytes = body.ToArray();

        using var mgfx = new MemoryStream();
        using (var w = new BinaryWriter(mgfx))
        {
            w.Write(MgfxSignature);
            w.Write(MgfxVersion);
            w.Write(OpenGLProfile);
            w.Write(EffectKey(bodyBytes));     // GraphicsDevice caches effects by this key
            w.Write(bodyBytes);
        }
        return mgfx.ToArray();
    }

    private static void Parameter(BinaryWriter w, byte parameterClass, byte type, string name, byte rows, byte columns)
    {
        w.Write(parameterClass);
        w.Write(type);
        w.Write(name);
        w.Write("");                           // semantic
        w.Write(0);                            // annotations
        w.Write(rows);
        w.Write(columns);
        w.Write(0);                            // array elements
        w.Write(0);                            // struct members
        if (parameterClass == ClassScalar)
            for (int i = 0; i < rows * columns; i++)
                w.Write(0f);                   // initial value
    }

    private static int EffectKey(byte[] data)
    {
        uint hash = 2166136261;                // FNV-1a
        foreach (byte b in data)
            hash = (hash ^ b) * 16777619;
        return (int)hash;
    }
}
