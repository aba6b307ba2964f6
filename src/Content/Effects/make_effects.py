#!/usr/bin/env python3
# Writes TintShader.xnb, GrayscaleShader.xnb and MosaicShader.xnb next to this script.
# Why: mgfxc (the .fx compiler) needs Windows, so these effects are written by hand as
# ready XNB files (MonoGame 3.8.3, DesktopGL/OpenGL, MGFX version 10) and Content.mgcb copies them.
# Each is one technique with one pixel-shader-only pass (SpriteBatch's vertex shader stays bound),
# with the effect parameter "Texture" bound to sampler ps_s0. GrayscaleShader draws the sprite in its
# SpriteBatch colour in gray (its luminance), TintShader tinted red, both keeping its alpha; MosaicShader
# (applied nowhere) draws it unchanged. Each file gets its own effect key (MonoGame caches effects by key).
# Layout: MonoGame's effect reader (Microsoft.Xna.Framework.Graphics.Effect.ReadEffect).
# Run: python3 make_effects.py
import os, struct, zlib

HEADER = b"""#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
"""
COLOR = b"\tvec4 color = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;\n"

GLSL = {
    "TintShader": HEADER + COLOR + b"\tgl_FragColor = vec4(color.a, color.g * 0.3, color.b * 0.3, color.a);\n}\n",
    "GrayscaleShader": HEADER + COLOR + b"\tfloat gray = dot(color.rgb, vec3(0.299, 0.587, 0.114));\n\tgl_FragColor = vec4(gray, gray, gray, color.a);\n}\n",
    "MosaicShader": HEADER + b"\tgl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;\n}\n",
}

def s7(n):  # 7-bit encoded int (BinaryWriter)
    out = b""
    while n >= 0x80:
        out += bytes([n & 0x7F | 0x80]); n >>= 7
    return out + bytes([n])

def bstr(s):  # BinaryWriter string
    b = s.encode("utf-8"); return s7(len(b)) + b

i32 = lambda n: struct.pack("<i", n)

def mgfx(name):
    key = struct.unpack("<i", struct.pack("<I", zlib.crc32(name.encode())))[0]
    b = b"MGFX" + bytes([10, 0]) + i32(key)            # signature, version 10, profile 0 (OpenGL), key
    b += i32(0)                                        # constant buffers
    b += i32(1)                                        # shaders
    b += b"\x00" + i32(len(GLSL[name])) + GLSL[name]   # pixel shader + GLSL text
    b += b"\x01" + bytes([0, 0, 0, 0]) + bstr("ps_s0") + b"\x00"  # 1 sampler: 2D, slots 0/0, no state, param 0
    b += b"\x00" + b"\x00"                             # no cbuffers, no attributes
    b += i32(1) + bytes([3, 7]) + bstr("Texture") + bstr("") + i32(0)  # param: Object/Texture, no annotations
    b += bytes([0, 0]) + i32(0) + i32(0)               # rows, columns, elements, members
    b += i32(1) + bstr(name) + i32(0) + i32(1)         # technique, no annotations, 1 pass
    b += bstr("P0") + i32(0) + i32(-1) + i32(0)        # pass: no annotations, no vertex shader, pixel shader 0
    b += b"\x00\x00\x00"                               # no blend/depth/rasterizer state
    return b + b"MGFX"

def xnb(payload):
    body = s7(1) + bstr("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework") + i32(0)
    body += s7(0) + s7(1) + i32(len(payload)) + payload  # no shared resources, type id 1, effect bytes
    return b"XNBd" + bytes([5, 0]) + i32(10 + len(body)) + body

here = os.path.dirname(os.path.abspath(__file__))
for name in ("TintShader", "GrayscaleShader", "MosaicShader"):
    with open(os.path.join(here, name + ".xnb"), "wb") as f:
        f.write(xnb(mgfx(name)))
