#!/usr/bin/env python3
"""Makes the game's placeholder data beside this script; run it from anywhere, commit what it writes.

- Art/*.png, Menus/*.png: blank textures, one flat colour each, sized to the sprite sheets that
  the TilesInfo classes (C*TI.cs, CPlayerTI.cs) and the draw calls describe. Data.mgcb builds them.
- Demos/Levels.xnb and Demos/Demo1.xnb: Levels.txt and Demo1.txt wrapped for TextFileReader
  (an XNB naming the reader, a 32-bit byte count, then the bytes); Levels.txt is first turned
  into the binary layout SampleGameSave.LoadBuiltInLevels reads.
- Audio/CymeVan4.xgs, WaveBank.xwb, SoundBank.xsb: XACT banks with the categories Music,
  SoundEffects and Voice and every cue SoundPlayer plays, each a short silent wave.
"""
import os, struct, zlib

HERE = os.path.dirname(os.path.abspath(__file__))

def out(path, data):
    with open(os.path.join(HERE, path), 'wb') as f:
        f.write(data)

# ---- textures: name -> (width, height, (r, g, b))
TEXTURES = {
    'Menus/blank': (1, 1, (255, 255, 255)),
    'Menus/gradient': (8, 8, (40, 48, 72)),
    'Menus/MainMenuBG': (1280, 720, (24, 32, 56)),
    'Menus/con_top_persp1': (600, 360, (90, 90, 110)),
    'Menus/Arrow': (120, 200, (255, 230, 0)),
    'Art/HighResInfoBox': (241, 180, (60, 70, 100)),
    'Art/LeftLitPillar': (544, 42, (120, 120, 120)),
    'Art/LeftMidLitPillar': (544, 42, (140, 140, 150)),
    'Art/MidLitPillar': (544, 42, (160, 160, 170)),
    'Art/HoochBomb': (64, 128, (20, 20, 20)),
    'Art/HoochExplo': (288, 64, (255, 140, 0)),
    'Art/BoxBurn': (224, 64, (200, 60, 0)),
    'Art/CardboardBox': (32, 36, (170, 120, 60)),
    'Art/Crate': (32, 42, (140, 90, 40)),
    'Art/ElevatorPlatform': (32, 40, (0, 150, 150)),
    'Art/ElevatorHidersBottom': (64, 64, (0, 90, 90)),
    'Art/ElevatorHiders16': (64, 128, (0, 110, 110)),
    'Art/Flames': (192, 128, (255, 60, 0)),
    'Art/FartSmoke': (128, 32, (120, 200, 60)),
    'Art/Beans': (32, 32, (150, 70, 20)),
    'Art/TwoFour': (32, 32, (30, 30, 200)),
    'Art/GasCanister': (32, 32, (220, 0, 0)),
    'Art/Fluid': (32, 32, (80, 160, 40)),
    'Art/NumberFlags': (16, 176, (230, 230, 230)),
    'Art/MinefieldIcons': (64, 352, (180, 180, 140)),
    'Art/GuideTwoTone': (32, 32, (100, 100, 100)),
    'Art/Hole2': (32, 32, (5, 5, 5)),
    'Art/TopScreenBG': (256, 192, (70, 90, 60)),
    'Art/BottomScreenBG': (256, 192, (90, 70, 50)),
    'Art/BG_Minefield_23_17': (737, 742, (60, 100, 60)),
    'Art/BG_Minefield_FinishLine': (31, 551, (240, 240, 240)),
    'Art/TopScreenOverlay': (256, 192, (12, 0, 0)),
    'Art/BottomScreenOverlay': (256, 192, (0, 0, 12)),
    'Art/con_front_ortho': (160, 160, (110, 110, 110)),
    'Art/TitleBG': (400, 100, (200, 40, 120)),
}
# One player sheet per look, in global.COLORS order: blue, yellow, green, orange, pink, red, black, white.
for n, rgb in enumerate([(40, 80, 255), (255, 220, 0), (0, 190, 0), (255, 130, 0),
                         (255, 120, 200), (210, 0, 0), (50, 50, 50), (250, 250, 250)]):
    TEXTURES['Art/PlayerRearranged%d' % (n + 1)] = (640, 768, rgb)

def png(w, h, rgb):
    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    row = b'\0' + bytes(rgb) * w
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 2, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(row * h, 9)) + chunk(b'IEND', b''))

# ---- TextFileReader XNBs
def text_xnb(payload):
    def s7(n):
        b = b''
        while n >= 0x80:
            b += bytes([(n & 0x7f) | 0x80]); n >>= 7
        return b + bytes([n])
    reader = b'CymeVan.TextFileReader, CymeVan'
    body = s7(1) + s7(len(reader)) + reader + struct.pack('<i', 0) + s7(0) + s7(1)
    body += struct.pack('<i', len(payload)) + payload
    return b'XNBd\x05\x00' + struct.pack('<I', 10 + len(body)) + body

# Levels.txt: "level NAME" then "bg N", then one block of rows per map separated by blank lines.
# . clear  # solid block  x destroyed block  O hole  c crate  0-7 spawn point (player index)
# A-Z elevator (same letter = the same pair)  g gas  f fluid  p gas power-up  b bomb power-up  n beans
TILES = {'.': 0, '#': 1, 'x': 2, 'O': 3, 'c': 4, 'g': 7, 'f': 8, 'p': 9, 'b': 10, 'n': 11}
SIZES = {0: (2, 15, 9), 1: (1, 23, 17)}

def levels(text):
    found = []
    for block in text.split('level ')[1:]:
        lines = block.split('\n')
        name, bg = lines[0].strip(), int(lines[1].split()[1])
        rows = [l.strip() for l in lines[2:] if l.strip()]
        maps, w, h = SIZES[bg]
        assert len(rows) == maps * h and all(len(r) == w for r in rows), name
        data = bytes([len(name.encode())]) + name.encode() + struct.pack('<4i', bg, maps, w, h)
        for r in rows:
            for ch in r:
                if ch.isdigit():
                    data += struct.pack('<2i', 5, int(ch))
                elif ch.isupper() and ch != 'O':
                    data += struct.pack('<2i', 6, ord(ch) - ord('A'))
                else:
                    data += struct.pack('<2i', TILES[ch], 0)
        found.append(data)
    return struct.pack('<2i', 1, len(found)) + b''.join(found)

# ---- XACT banks (layout in the notes: MonoGame 3.8.3 reads version 46 banks)
CATEGORIES = ['Music', 'SoundEffects', 'Voice']
CUES = ['ExtraBomb', 'ExtraBomb_Voice', 'ExtraGas', 'ExtraGas_Voice', 'EatBeans', 'EatBeans_Voice',
        'Explosion', 'Explosion_Voice', 'Death', 'Death_Voice', 'Win_Voice', 'BeansFarts',
        'BeansFarts_Voice', 'BoxDeath', 'Elevator', 'BombDrop', 'GameStart_Voice', 'Ghost_Voice',
        '10SecondWarning', 'Music']

def xgs():
    names = b''.join(c.encode() + b'\0' for c in CATEGORIES)
    head = b'XGSF' + struct.pack('<HHH', 46, 42, 0) + bytes(8) + b'\x01'
    head += struct.pack('<HHHHHHH', len(CATEGORIES), 0, 0, 0, 0, 0, 0)
    head += struct.pack('<II', 77, 0) + bytes(16) + struct.pack('<IIIII', 77 + 10 * len(CATEGORIES), 0, 0, 0, 0)
    assert len(head) == 77
    cats = b''.join(struct.pack('<BHHBHBB', 255, 0, 0, 0, 0, 0xB4, 2) for _ in CATEGORIES)
    return head + cats + names

def xwb():
    samples = 4410
    head = b'WBND' + struct.pack('<II', 46, 44) + struct.pack('<II', 52, 96) + struct.pack('<II', 148, 24)
    head += bytes(16) + struct.pack('<II', 172, samples)
    bank = struct.pack('<II', 0, 1) + b'WaveBank'.ljust(64, b'\0') + struct.pack('<III', 24, 64, 4) + bytes(12)
    fmt = 0 | (1 << 2) | (22050 << 5) | (2 << 23) | (1 << 31)
    meta = struct.pack('<IIIIII', (samples // 2) << 4, fmt, 0, samples, 0, 0)
    return head + bank + meta + bytes(samples)

def xsb():
    names = b''.join(c.encode() + b'\0' for c in CUES)
    sounds_at, cues_at = 138, 138 + 12 * len(CATEGORIES)
    names_at = cues_at + 5 * len(CUES)
    head = b'SDBK' + struct.pack('<HHH', 46, 43, 0) + bytes(8) + b'\x01'
    head += struct.pack('<HHHHBHHH', len(CUES), 0, 0, len(CUES), 1, len(CATEGORIES), len(names), 0)
    head += struct.pack('<III', cues_at, 0, names_at) + bytes(12) + struct.pack('<I', 74)
    head += struct.pack('<III', 0, 0, sounds_at) + b'WaveBank'.ljust(64, b'\0')
    assert len(head) == sounds_at
    sounds = b''.join(struct.pack('<BHBhBHHB', 0, c, 0xB4, 0, 0, 12, 0, 0) for c in range(len(CATEGORIES)))
    def category(cue):
        return 0 if cue == 'Music' else 2 if cue.endswith('_Voice') else 1
    cues = b''.join(struct.pack('<BI', 0, sounds_at + 12 * category(c)) for c in CUES)
    return head + sounds + cues + names

if __name__ == '__main__':
    for name, (w, h, rgb) in TEXTURES.items():
        out(name + '.png', png(w, h, rgb))
    out('Demos/Levels.xnb', text_xnb(levels(open(os.path.join(HERE, 'Demos/Levels.txt')).read())))
    out('Demos/Demo1.xnb', text_xnb(open(os.path.join(HERE, 'Demos/Demo1.txt'), 'rb').read()))
    out('Audio/CymeVan4.xgs', xgs())
    out('Audio/WaveBank.xwb', xwb())
    out('Audio/SoundBank.xsb', xsb())
