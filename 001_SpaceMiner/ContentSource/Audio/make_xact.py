#!/usr/bin/env python3
"""Writes the placeholder XACT audio files the game loads (silent sounds).

    python3 001_SpaceMiner/ContentSource/Audio/make_xact.py

Output, in 001_SpaceMiner/Content/Audio/ (Settings.XML names these paths):
  spaceminer.xgs         global settings: categories Global, Default, Music, Effect and
                         the cue variables the code sets (Distance, OrientationAngle from
                         Cue.Apply3D; Pitch, Volume from SetVariable)
  spaceminer.xwb         in-memory wave bank "spaceminer": one short silent wave
  spaceminer_stream.xwb  streamed wave bank "spaceminer_stream": one short silent wave
  spaceminer.xsb         sound bank: one cue for every SoundType and GameEmotion name
                         in 002_Prilerel/src/Audio/AudioEnums.cs (AudioManager plays cues
                         by SoundType.ToString() and music by GameEmotion.ToString())

Every cue plays the in-memory bank's wave: MonoGame's DesktopGL build cannot play
from a streamed bank, so the streamed bank is loaded but no cue uses it.
The layout follows the readers of MonoGame 3.8.3 (Audio/Xact/AudioEngine.cs,
WaveBank.cs, SoundBank.cs, XactSound.cs, XactClip.cs).
"""
import os
import re
import struct

HERE = os.path.dirname(os.path.abspath(__file__))
ROOT = os.path.normpath(os.path.join(HERE, "..", "..", ".."))
ENUMS = os.path.join(ROOT, "002_Prilerel", "src", "Audio", "AudioEnums.cs")
OUT = os.path.join(ROOT, "001_SpaceMiner", "Content", "Audio")
NAME = "spaceminer"

# Sounds the code keeps playing until it stops them, so they loop: the bot's
# hum (Bot plays it once and stops it on removal), the underwater wiggle
# (GameplayScreen keeps the cue while the effect lasts) and the mining beam
# (BasicMinerTool stops it when the beam ends). Sounds started by PlaySound are
# not tracked and cannot be stopped, and SMEntityBase waits for its cues to
# end, so every other sound plays once.
LOOPED_SOUNDS = {"BOT_MOVE", "UnderWaterWiggle", "MinePrimaryBample"}
# GameEmotion names are music (category Music, looping) except the notices that
# GameWorld plays once, under SoundType.Instance, at sunrise, noon, sunset and
# midnight.
NOTICE_SUFFIX = "TextTimerStart"

CATEGORIES = ["Global", "Default", "Music", "Effect"]
MUSIC, EFFECT = 2, 3
# (name, flags, initial, min, max); flags 0x01 public, 0x04 per cue, 0x08 reserved
VARIABLES = [
    ("Distance", 0x0D, 0.0, 0.0, 3.4e38),
    ("OrientationAngle", 0x0D, 0.0, 0.0, 180.0),
    ("Pitch", 0x05, 0.0, 0.0, 100.0),
    ("Volume", 0x05, 0.0, 0.0, 100.0),
]

VOLUME_0DB = 0xB4          # XACT's volume byte for 0 dB
RATE = 22050
SAMPLES = RATE // 10       # 0.1 s of 16-bit mono silence
WAVE = bytes(SAMPLES * 2)


def enum_names(source, enum):
    """Every member name of `enum`, aliases included, in declaration order."""
    body = re.search(r"\benum\s+%s\s*\{(.*?)\}" % enum, source, re.S).group(1)
    body = re.sub(r"/\*.*?\*/", "", body, flags=re.S)
    body = re.sub(r"//[^\n]*", "", body)
    names = []
    for part in body.split(","):
        part = re.sub(r"\[[^\]]*\]", "", part).strip()
        if part:
            names.append(re.match(r"[A-Za-z_]\w*", part).group(0))
    return names


def cue_list():
    with open(ENUMS, encoding="utf-8-sig") as f:
        source = f.read()
    cues = {}
    for name in enum_names(source, "SoundType"):
        cues[name] = (EFFECT, name in LOOPED_SOUNDS)
    for name in enum_names(source, "GameEmotion"):
        notice = name.endswith(NOTICE_SUFFIX)
        cues.setdefault(name, (EFFECT, False) if notice else (MUSIC, True))
    return cues


def xgs():
    header = 77
    cats_off = header
    vars_off = cats_off + 10 * len(CATEGORIES)
    names_off = vars_off + 13 * len(VARIABLES)
    cat_names = b"".join(n.encode("ascii") + b"\0" for n in CATEGORIES)
    var_names_off = names_off + len(cat_names)
    var_names = b"".join(v[0].encode("ascii") + b"\0" for v in VARIABLES)

    out = b"XGSF" + struct.pack("<HHHIIB", 46, 42, 0, 0, 0, 1)
    out += struct.pack("<HHHHHHH", len(CATEGORIES), len(VARIABLES), 0, 0, 0, 0, 0)
    out += struct.pack("<11I", cats_off, vars_off, 0, 0, 0, 0,
                       names_off, var_names_off, 0, 0, 0)
    assert len(out) == header
    for i, _ in enumerate(CATEGORIES):
        # Music is flagged as background music; Music and Effect are public.
        visibility = {MUSIC: 0x03, EFFECT: 0x02}.get(i, 0x00)
        parent = 0xFFFF if i == 0 else 0
        out += struct.pack("<BHHBHBB", 0xFF, 0, 0, 0, parent, VOLUME_0DB, visibility)
    for _, flags, init, lo, hi in VARIABLES:
        out += struct.pack("<Bfff", flags, init, lo, hi)
    return out + cat_names + var_names


def xwb(bank_name, streaming):
    alignment = 2048 if streaming else 4
    meta_off = 52 + 96
    wave_off = -(-(meta_off + 24) // alignment) * alignment

    out = b"WBND" + struct.pack("<ii", 46, 44)
    out += struct.pack("<10i", 52, 96, meta_off, 24, meta_off + 24, 0, 0, 0,
                       wave_off, len(WAVE))
    out += struct.pack("<ii", 1 if streaming else 0, 1)
    out += bank_name.encode("ascii").ljust(64, b"\0")
    out += struct.pack("<iiiiQ", 24, 0, alignment, 0, 0)
    # PCM, 1 channel, RATE Hz, block align 2, 16 bits per sample
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)
    out += struct.pack("<IIiiii", SAMPLES << 4, fmt, 0, len(WAVE), 0, 0)
    out = out.ljust(wave_off, b"\0")
    return out + WAVE


def xsb(cues, wave_banks):
    names = list(cues)
    kinds = sorted(set(cues.values()))
    name_table = b"".join(n.encode("ascii") + b"\0" for n in names)

    header = 74 + 64
    banks_off = header
    cues_off = banks_off + 64 * len(wave_banks)
    names_off = cues_off + 5 * len(names)
    sounds_off = names_off + len(name_table)

    # Sounds: a one-shot is a simple sound; a loop is a complex sound with one
    # clip whose play-wave event loops for ever (loop count 255).
    sounds = b""
    sound_at = {}
    for cat, looped in kinds:
        sound_at[(cat, looped)] = sounds_off + len(sounds)
        flags = 0x01 if looped else 0x00
        sounds += struct.pack("<BHBhBH", flags, cat, VOLUME_0DB, 0, 0, 0)
        if looped:
            clip_events = sounds_off + len(sounds) + 1 + 9
            sounds += struct.pack("<B", 1)
            sounds += struct.pack("<BIHH", VOLUME_0DB, clip_events, 0, 0)
            event_info = 1  # play wave, at time 0
            sounds += struct.pack("<BIHBBHBBHH", 1, event_info, 0, 0, 0, 0, 0, 255, 0, 0)
        else:
            sounds += struct.pack("<HB", 0, 0)

    out = b"SDBK" + struct.pack("<HHHIIB", 46, 43, 0, 0, 0, 1)
    out += struct.pack("<HHHHBHHH", len(names), 0, 0, len(names), len(wave_banks),
                       len(kinds), len(name_table), 0)
    out += struct.pack("<10I", cues_off, 0xFFFFFFFF, names_off, 0xFFFFFFFF,
                       0xFFFFFFFF, 0xFFFFFFFF, banks_off, 0xFFFFFFFF,
                       0xFFFFFFFF, sounds_off)
    out += NAME.encode("ascii").ljust(64, b"\0")
    assert len(out) == header
    for bank in wave_banks:
        out += bank.encode("ascii").ljust(64, b"\0")
    for name in names:
        out += struct.pack("<BI", 0x04, sound_at[cues[name]])
    return out + name_table + sounds


def main():
    os.makedirs(OUT, exist_ok=True)
    cues = cue_list()
    files = {
        NAME + ".xgs": xgs(),
        NAME + ".xwb": xwb(NAME, False),
        NAME + "_stream.xwb": xwb(NAME + "_stream", True),
        NAME + ".xsb": xsb(cues, [NAME]),
    }
    for file_name, data in files.items():
        with open(os.path.join(OUT, file_name), "wb") as f:
            f.write(data)
    print("%d cues -> %s" % (len(cues), OUT))


if __name__ == "__main__":
    main()
