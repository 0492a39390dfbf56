#!/usr/bin/env python3
"""Writes the game's shader effects as MonoGame MGFX (OpenGL profile) .xnb files.

MonoGame's content builder cannot compile effects on Linux, so each effect is written here
directly: one plain GLSL vertex shader and one pixel shader per technique, and every parameter
and technique the code sets or selects, with the types the code sets them with. The shaders draw
plainly: the position transformed by the effect's matrices, and a texture or a flat colour.

Usage (from the repository root):  python3 001_SpaceMiner/ContentSource/Effects/make_effects.py
Output: 001_SpaceMiner/Content/<asset>.xnb for every entry of EFFECTS below.
"""
import hashlib
import os
import struct
import sys

HERE = os.path.dirname(os.path.abspath(__file__))
CONTENT = os.path.normpath(os.path.join(HERE, "..", "..", "Content"))

# EffectParameterClass / EffectParameterType / VertexElementUsage values of MonoGame.
SCALAR, VECTOR, MATRIX, OBJECT = 0, 1, 2, 3
T_BOOL, T_INT, T_SINGLE, T_TEX2D = 1, 2, 3, 7
POSITION, COLOR, TEXCOORD = 0, 1, 2

# Parameter kinds: (class, type, rows, columns)
KINDS = {
    "bool": (SCALAR, T_BOOL, 1, 1),
    "int": (SCALAR, T_INT, 1, 1),
    "float": (SCALAR, T_SINGLE, 1, 1),
    "float2": (VECTOR, T_SINGLE, 1, 2),
    "float3": (VECTOR, T_SINGLE, 1, 3),
    "float4": (VECTOR, T_SINGLE, 1, 4),
    "matrix": (MATRIX, T_SINGLE, 4, 4),
    "texture": (OBJECT, T_TEX2D, 0, 0),
}

# Every effect: asset name, parameters (name, kind[, default]), the vertex shader (a list of
# matrix parameters applied in order, "particle", or None for a pixel-only pass that runs
# after SpriteBatch's own vertex shader), and techniques (name, pixel shader).
# A pixel shader is ("tex", texture[, colour]), ("color", colour), ("rgba", r, g, b, a) or
# ("sprite", texture): the SpriteBatch texture times its vertex colour.
WHITE = (1.0, 1.0, 1.0, 1.0)

VOXMAP_PARAMS = [
    ("xViewProjection", "matrix"), ("xWorld", "matrix"),
    ("xTexture", "texture"), ("xTextureCylinder", "texture"),
    ("xSunLight", "float"), ("xSunPos", "float3"), ("xLightPos", "float3"), ("xLightDir", "float3"),
    ("xLightColor", "float4"), ("xLightRadius", "float"), ("xBrightness", "float"),
    ("xGlowRetical", "float4"), ("xGlowFace", "float3"),
    ("xCornerInColor", "float4"), ("xCenterOutColor", "float4"), ("xCrackColor", "float4"),
    ("xBeamColor", "float4", WHITE), ("xBeamPulseColor", "float4"), ("xBeamPulseInnerColor", "float4"),
    ("xBeamPointing", "float3"), ("xBeamPulsePosition", "float"), ("xBeamPulseLength", "float"),
    ("xPlayerY", "float"),
]
VOXMAP_TECHNIQUES = [
    ("GlowTextured", ("tex", "xTexture")),
    ("GlowTexturedAllFaces", ("tex", "xTexture")),
    ("Cylinder", ("tex", "xTextureCylinder", "xBeamColor")),
    ("TexturedMiniMap", ("tex", "xTexture")),
]

EFFECTS = [
    ("planeteffects",
     [("xWorld", "matrix"), ("xView", "matrix"), ("xProjection", "matrix"),
      ("xTexture", "texture"), ("xTexture2", "texture"), ("LightDir", "float3")],
     ["xWorld", "xView", "xProjection"],
     [("Planet", ("tex", "xTexture")), ("Ring", ("tex", "xTexture"))]),

    ("hudEffects",
     [("xWorld", "matrix"), ("xView", "matrix"), ("xProjection", "matrix"),
      ("xTexture", "texture"), ("xTexture2", "texture"), ("xTextureNorm", "texture"),
      ("xGlowThreshold", "float"), ("xGlowColor", "float4", WHITE), ("LightDirection", "float3"),
      ("LightColor", "float4"), ("AmbientColor", "float4"), ("sineOffset", "float"), ("sineFreq", "float"),
      ("doNoise", "bool"), ("minimalHud", "bool"), ("fNoiseAmount", "float"), ("fTimer", "float"),
      ("prAmount", "float")],
     ["xWorld", "xView", "xProjection"],
     [("Textured", ("tex", "xTexture")), ("HudSphere", ("tex", "xTexture")),
      ("StatusBar", ("color", "xGlowColor")), ("SineWave", ("tex", "xTexture", "xGlowColor")),
      ("Trace", ("tex", "xTexture", "xGlowColor")), ("TexturedGlow", ("tex", "xTexture")),
      ("NormalMap", ("tex", "xTexture"))]),

    ("Skyeffects",
     [("xWorld", "matrix"), ("xView", "matrix"), ("xProjection", "matrix"), ("xTexture", "texture"),
      ("blendAmount", "float"), ("time", "float")],
     ["xWorld", "xView", "xProjection"],
     [("SkySphere", ("tex", "xTexture"))]),

    ("AtmosphereEffects",
     [("WorldViewProj", "matrix"), ("v3LightDir", "float3"), ("v3CameraPos", "float3"),
      ("v3InvWavelength", "float3")]
     + [(n, "float") for n in ("fCameraHeight", "fCameraHeight2", "fInnerRadius", "fInnerRadius2",
                               "fOuterRadius", "fOuterRadius2", "KrESun", "KmESun", "Kr4PI", "Km4PI",
                               "g", "g2", "fScale", "fScaleDepth", "fScaleOverScaleDepth",
                               "fSkydomeRadius")]
     + [("numSamples", "int"), ("samples", "int")],
     ["WorldViewProj"],
     [("Atmosphere", ("rgba", 0.5, 0.7, 1.0, 0.15))]),

    ("Auroraeffects",
     [("xWorld", "matrix"), ("xView", "matrix"), ("xProjection", "matrix"), ("xTexture", "texture"),
      ("blendAmount", "float"), ("colorNoise", "float"), ("wiggleNoise", "float"), ("alphaAmount", "float"),
      ("fTimer", "float"), ("auroracolor1", "float4"), ("auroracolor2", "float4")],
     ["xWorld", "xView", "xProjection"],
     [("AuroraGlow", ("tex", "xTexture"))]),

    ("RadiationBar",
     [("value", "float"), ("Texture", "texture")],
     None,
     [("RadiationBar", ("sprite", "Texture"))]),

    ("effects",
     VOXMAP_PARAMS + [("xNormal", "texture")],
     ["xWorld", "xViewProjection"],
     [("TexturedNormal", ("tex", "xTexture")), ("TexturedTransparent", ("tex", "xTexture"))]
     + VOXMAP_TECHNIQUES),

    ("WorldTextures/VoxMapEffect_Color62",
     VOXMAP_PARAMS,
     ["xWorld", "xViewProjection"],
     [("Textured", ("tex", "xTexture")), ("TexturedTransparent", ("tex", "xTexture"))]
     + VOXMAP_TECHNIQUES),

    ("WorldTextures/VoxMapEffect_ColorUnAlignedNorm",
     VOXMAP_PARAMS + [("xNormal", "texture")],
     ["xWorld", "xViewProjection"],
     [("TexturedNormal", ("tex", "xTexture")), ("TexturedTransparent", ("tex", "xTexture"))]
     + VOXMAP_TECHNIQUES),

    # Technique 0 is the plain one and technique 1 the normal-mapped one (BaseModel selects them
    # by index, AnimatedModel by name). The placeholder models carry no texture, so the models'
    # effects draw a flat colour.
    ("Modeleffects",
     [("xWorld", "matrix"), ("xView", "matrix"), ("xProjection", "matrix"), ("xColor", "float4", WHITE),
      ("xTexture", "texture"), ("xTextureNormal", "texture"), ("xSunDir", "float3"), ("xSunPower", "float"),
      ("xSunPos", "float3"), ("xLightPower", "float"), ("xLightPos", "float3"), ("xLightDir", "float3"),
      ("xLightColor", "float4"), ("xLightRadius", "float"), ("xBrightness", "float"),
      ("xAmbientColor", "float4"), ("xEyePosition", "float3")],
     ["xWorld", "xView", "xProjection"],
     [("Textured", ("color", "xColor")), ("TexturedNormal", ("color", "xColor"))]),

    ("ModelShaders/CustomSkinnedCollapsed",
     [("Texture", "texture"), ("TextureNorm", "texture"), ("World", "matrix"), ("WorldViewProj", "matrix"),
      ("xEyePosition", "float3"), ("Bones", "matrix[72]"), ("xSunDir", "float3"), ("xSunPower", "float"),
      ("xBrightness", "float"), ("xLightDir", "float3"), ("xLightPos", "float3"), ("xLightColor", "float4"),
      ("xLightRadius", "float"), ("xAmbientColor", "float4")],
     ["WorldViewProj"],
     [("Skinned", ("rgba", 0.6, 0.6, 0.6, 1.0))]),

    ("MinimapEffect",
     [("xTexture", "texture"), ("xWorldViewProjection", "matrix"), ("xColor", "float4", WHITE)],
     ["xWorldViewProjection"],
     [("Technique_MapDot", ("tex", "xTexture", "xColor")), ("TechniqueTextured_Disk", ("tex", "xTexture")),
      ("TechniqueTextured", ("tex", "xTexture"))]),

    # GameplayScreen selects PostProcessNoise while the player takes damage, else PostProcessWiggle.
    ("PostProcessEffects",
     [("fNoiseAmount", "float"), ("fTimer", "float"), ("iSeed", "int"), ("Texture", "texture")],
     None,
     [("PostProcessNoise", ("sprite", "Texture")), ("PostProcessWiggle", ("sprite", "Texture"))]),

    ("ParticleSystem/ParticleEffect",
     [("xWorldViewProjection", "matrix"), ("CurrentTime", "float"), ("ViewportScale", "float2"),
      ("Duration", "float"), ("SpritesWide2", "int"), ("Texture", "texture")],
     "particle",
     [("Particles", ("particle", "Texture"))]),
]

GLSL_HEAD = "#ifdef GL_ES\nprecision highp float;\nprecision mediump int;\n#endif\n"
POS_FIXUP = ("\tgl_Position.y = gl_Position.y * posFixup.y;\n"
             "\tgl_Position.xy += posFixup.zw * gl_Position.ww;\n"
             "\tgl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n")


class Writer:
    def __init__(self):
        self.b = bytearray()

    def u8(self, v): self.b += struct.pack("<B", v)
    def i16(self, v): self.b += struct.pack("<h", v)
    def u16(self, v): self.b += struct.pack("<H", v)
    def i32(self, v): self.b += struct.pack("<i", v)
    def f32(self, v): self.b += struct.pack("<f", v)

    def uleb(self, v):
        while True:
            byte = v & 0x7F
            v >>= 7
            self.u8(byte | (0x80 if v else 0))
            if not v:
                return

    def string(self, s):
        data = s.encode("utf-8")
        self.uleb(len(data))
        self.b += data


def kind_of(kind):
    if kind.startswith("matrix["):
        return KINDS["matrix"], int(kind[7:-1])
    return KINDS[kind], 0


def write_parameter(w, name, kind, default):
    (cls, typ, rows, cols), count = kind_of(kind)
    w.u8(cls)
    w.u8(typ)
    w.string(name)
    w.string("")      # semantic
    w.i32(0)          # annotations
    w.u8(rows)
    w.u8(cols)
    w.i32(count)      # array elements
    for _ in range(count):
        write_parameter(w, "", kind[:kind.index("[")], None)
    w.i32(0)          # struct members
    if count == 0 and typ in (T_BOOL, T_INT, T_SINGLE):
        # The OpenGL reader keeps bools and ints as floats too.
        values = list(default) if default else [0.0] * (rows * cols)
        if cls == MATRIX and not default:
            values = [1.0 if r == c else 0.0 for r in range(4) for c in range(4)]
        for v in values:
            w.f32(v)


class Shader:
    def __init__(self, vertex, glsl, samplers, cbuffer, attributes):
        self.vertex, self.glsl = vertex, glsl
        self.samplers, self.cbuffer, self.attributes = samplers, cbuffer, attributes

    def key(self):
        return (self.vertex, self.glsl, tuple(self.samplers), self.cbuffer)


def vertex_shader(spec, cbuffers, index):
    """Returns the vertex shader. Matrices fill vec4 registers in order (column-major, as the
    constant buffer stores them); the position is multiplied through them as a row vector."""
    if spec == "particle":
        regs = [("xWorldViewProjection", 0), ("ViewportScale", 4), ("SpritesWide2", 5)]
        body = ("\tmat4 wvp = mat4(vs_uniforms_vec4[0], vs_uniforms_vec4[1], vs_uniforms_vec4[2], vs_uniforms_vec4[3]);\n"
                "\tgl_Position = vec4(vs_v1.xyz, 1.0) * wvp;\n"
                "\tvec2 corner = vs_v0.xy;\n"      # 0 or 2 per axis (Byte4, not normalized)
                "\tgl_Position.xy += (corner - 1.0) * vs_uniforms_vec4[4].xy * 0.5;\n"
                "\tvTexCoord0 = vec4(corner.x / max(vs_uniforms_vec4[5].x, 1.0), corner.y * 0.5, 0.0, 0.0);\n"
                "\tvFrontColor = vs_v2;\n")
        attributes = [("vs_v0", POSITION, 0), ("vs_v1", POSITION, 1), ("vs_v2", COLOR, 1)]
    else:
        regs = [(m, 4 * i) for i, m in enumerate(spec)]
        mats = " * ".join("mat4(%s)" % ", ".join("vs_uniforms_vec4[%d]" % (r + k) for k in range(4))
                          for _, r in regs)
        body = ("\tgl_Position = vec4(vs_v0.xyz, 1.0) * %s;\n" % mats +
                "\tvTexCoord0 = vs_v1;\n"
                "\tvFrontColor = vs_v2;\n")
        attributes = [("vs_v0", POSITION, 0), ("vs_v1", TEXCOORD, 0), ("vs_v2", COLOR, 0)]
    size = 6 if spec == "particle" else 4 * len(spec)
    glsl = (GLSL_HEAD +
            "uniform vec4 vs_uniforms_vec4[%d];\n" % size +
            "uniform vec4 posFixup;\n" +
            "".join("attribute vec4 %s;\n" % a[0] for a in attributes) +
            "varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n"
            "void main()\n{\n" + body + POS_FIXUP + "}\n")
    cb = ("vs_uniforms_vec4", size * 16, [(index[n], r * 16) for n, r in regs])
    return Shader(True, glsl, [], add_cbuffer(cbuffers, cb), attributes)


def pixel_shader(spec, cbuffers, index):
    op = spec[0]
    samplers, regs = [], []
    lines = []
    if op in ("tex", "sprite", "particle"):
        samplers.append(("ps_s0", index[spec[1]]))
        lines.append("\tvec4 c = texture2D(ps_s0, vTexCoord0.xy);\n")
        if op in ("sprite", "particle"):
            lines.append("\tc = c * vFrontColor;\n")
        if len(spec) > 2:
            regs.append(spec[2])
            lines.append("\tc = c * vec4(ps_uniforms_vec4[0].rgb, 1.0);\n")
    elif op == "color":
        regs.append(spec[1])
        lines.append("\tvec4 c = ps_uniforms_vec4[0];\n")
    else:
        lines.append("\tvec4 c = vec4(%s);\n" % ", ".join("%.3f" % v for v in spec[1:]))
    glsl = (GLSL_HEAD.replace("highp", "mediump") +
            ("uniform vec4 ps_uniforms_vec4[%d];\n" % len(regs) if regs else "") +
            "".join("uniform sampler2D %s;\n" % s for s, _ in samplers) +
            "varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n"
            "void main()\n{\n" + "".join(lines) + "\tgl_FragColor = c;\n}\n")
    cb = None
    if regs:
        cb = add_cbuffer(cbuffers, ("ps_uniforms_vec4", 16 * len(regs),
                                    [(index[n], 16 * i) for i, n in enumerate(regs)]))
    return Shader(False, glsl, samplers, cb, [])


def add_cbuffer(cbuffers, cb):
    if cb not in cbuffers:
        cbuffers.append(cb)
    return cbuffers.index(cb)


def build_effect(params, vs_spec, techniques, asset):
    index = {p[0]: i for i, p in enumerate(params)}
    cbuffers, shaders = [], []

    def shader_index(shader):
        for i, s in enumerate(shaders):
            if s.key() == shader.key():
                return i
        shaders.append(shader)
        return len(shaders) - 1

    vs = shader_index(vertex_shader(vs_spec, cbuffers, index)) if vs_spec else -1
    passes = [(name, vs, shader_index(pixel_shader(ps, cbuffers, index))) for name, ps in techniques]

    w = Writer()
    w.i32(len(cbuffers))
    for name, size, members in cbuffers:
        w.string(name)
        w.i16(size)
        w.i32(len(members))
        for param, offset in members:
            w.i32(param)
            w.u16(offset)
    w.i32(len(shaders))
    for s in shaders:
        w.u8(1 if s.vertex else 0)
        # MonoGame links one program per shader text and sets the attribute locations of the
        # first effect's shader only, so each effect's text is made its own by naming the effect.
        code = ("// %s\n" % asset + s.glsl).encode("ascii")
        w.i32(len(code))
        w.b += code
        w.u8(len(s.samplers))
        for slot, (name, param) in enumerate(s.samplers):
            w.u8(0)           # Sampler2D
            w.u8(slot)        # texture slot
            w.u8(slot)        # sampler slot
            w.u8(0)           # no sampler state of its own
            w.string(name)
            w.u8(param)
        w.u8(1 if s.cbuffer is not None else 0)
        if s.cbuffer is not None:
            w.u8(s.cbuffer)
        w.u8(len(s.attributes))
        for name, usage, usage_index in s.attributes:
            w.string(name)
            w.u8(usage)
            w.u8(usage_index)
            w.i16(0)
    w.i32(len(params))
    for p in params:
        write_parameter(w, p[0], p[1], p[2] if len(p) > 2 else None)
    w.i32(len(techniques))
    for name, vs_index, ps_index in passes:
        w.string(name)
        w.i32(0)              # annotations
        w.i32(1)              # one pass
        w.string("P0")
        w.i32(0)
        w.i32(vs_index)
        w.i32(ps_index)
        w.u8(0)               # no blend state
        w.u8(0)               # no depth-stencil state
        w.u8(0)               # no rasterizer state
    body = bytes(w.b)

    mgfx = Writer()
    mgfx.b += b"MGFX"
    mgfx.u8(10)               # MGFX version
    mgfx.u8(0)                # profile: OpenGL
    # The effect key names the effect in GraphicsDevice's effect cache, so it must differ per effect.
    mgfx.i32(struct.unpack("<i", hashlib.sha1(body).digest()[:4])[0])
    mgfx.b += body
    mgfx.b += b"MGFX"
    return bytes(mgfx.b)


def xnb(payload):
    w = Writer()
    w.uleb(1)                 # one type reader
    w.string("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework, Version=3.8.3.0, Culture=neutral, PublicKeyToken=null")
    w.i32(0)
    w.uleb(0)                 # shared resources
    w.uleb(1)                 # the object: type reader 1
    w.i32(len(payload))
    w.b += payload
    head = b"XNBd" + bytes([5, 0]) + struct.pack("<i", 10 + len(w.b))
    return head + bytes(w.b)


def main():
    for asset, params, vs_spec, techniques in EFFECTS:
        path = os.path.join(CONTENT, *asset.split("/")) + ".xnb"
        os.makedirs(os.path.dirname(path), exist_ok=True)
        with open(path, "wb") as f:
            f.write(xnb(build_effect(params, vs_spec, techniques, asset)))
        print(os.path.relpath(path))


if __name__ == "__main__":
    sys.exit(main())
