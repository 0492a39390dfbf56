# Writes the placeholder textures (one-colour PNGs of the sizes the code's rectangles assume) and
# Content.mgcb, which lists them with the fonts (Fonts/*.spritefont, menufont.spritefont), the XML
# data (*.xml here) and the terrain texture index (WorldTextures/*.xml, copied as is).
# Run from this folder: python3 make_content.py && mgcb /@:Content.mgcb
import glob, os, struct, zlib

PANEL, BUTTON, LIT, ICON = (40, 52, 70, 230), (70, 90, 120, 255), (110, 150, 200, 255), (180, 190, 200, 255)
CLEAR, BLACK, WHITE, ROCK, SKY = (0, 0, 0, 0), (0, 0, 0, 255), (255, 255, 255, 255), (120, 110, 100, 255), (20, 30, 60, 255)

# name: (width, height, colour)
T = {
    'black': (4, 4, BLACK), 'mouseCursor': (16, 16, WHITE), 'Sniper': (1280, 720, CLEAR),
    'ItemSheet': (640, 480, ICON),  # 40 x 40 cells, 16 a row (Items.xml Bounds)
    'Aurora/Aurora3': (256, 256, (60, 200, 120, 128)),
    'Awards/gold_plaque': (128, 128, (200, 170, 60, 255)), 'Awards/Silver_plaque': (128, 128, (180, 180, 190, 255)),
    'Awards/bronze_plaque': (128, 128, (160, 100, 50, 255)),
    'Binoculars/Standard/Binoculars_Scan_Lines': (1280, 720, CLEAR), 'Binoculars/Standard/Binoculars_Frame': (1280, 720, CLEAR),
    'Binoculars/Standard/Binoc_Line_Meter_SpriteSheet': (2400, 210, LIT),  # 80 frames of 30 x 210
    'BotScreen/Alien_Control_Panel': (1100, 620, PANEL), 'BotScreen/dialogue-bkg': (600, 400, PANEL),
    'BotScreen/VoxelSelectionItem': (64, 64, BUTTON), 'BotScreen/Alien_UI_Unselected_X': (32, 32, BUTTON),
    'BotScreen/Alien_UI_Hover_X': (32, 32, LIT),
    'MenuTextures/Backgrounds/default': (331, 377, PANEL), 'MenuTextures/Backgrounds/dialog': (545, 242, PANEL),
    'MenuTextures/Backgrounds/screen': (637, 201, PANEL), 'MenuTextures/Backgrounds/award': (600, 400, PANEL),
    'MenuTextures/Crafting/main-background': (1100, 620, PANEL), 'MenuTextures/Crafting/craft-sheet': (256, 160, BUTTON),
    'MenuTextures/Crafting/repair-sheet': (256, 128, BUTTON), 'MenuTextures/Crafting/highlight-column1': (220, 40, LIT),
    'MenuTextures/Crafting/highlight-column2b': (220, 40, LIT), 'MenuTextures/Crafting/number-background': (40, 30, BUTTON),
    'MenuTextures/Dialog/Checkbox': (64, 64, BUTTON), 'MenuTextures/Dialog/radiobutton': (64, 64, BUTTON),  # 2 x 2 frames
    'MenuTextures/Dialog/Slider': (64, 48, BUTTON), 'MenuTextures/Dialog/arrow-down-red': (32, 32, (200, 60, 60, 255)),
    'MenuTextures/Dialog/arrow-up-red': (32, 32, (200, 60, 60, 255)),
    'MenuTextures/Standard': (300, 48, BUTTON), 'MenuTextures/Selected': (300, 48, LIT), 'MenuTextures/Pressed': (300, 48, ICON),
    'MenuTextures/Inactive': (300, 48, (50, 55, 60, 255)), 'MenuTextures/TextShadow': (32, 32, (0, 0, 0, 110)),
    'MenuTextures/blankWhite': (4, 4, WHITE), 'MenuTextures/Done_button_hover': (128, 40, LIT),
    'MenuTextures/Done_button_inactive': (128, 40, BUTTON), 'MenuTextures/Keyboard_Mapper': (900, 450, PANEL),
    'MenuTextures/XboxController': (900, 450, PANEL), 'MenuTextures/GroundScanner/selection': (64, 64, LIT),
    'MenuTextures/Inventory/inventory': (1000, 600, PANEL), 'MenuTextures/Inventory/inventory-popup': (300, 200, PANEL),
    'MenuTextures/Inventory/itemDark': (58, 40, PANEL), 'MenuTextures/Inventory/itemLight': (58, 40, BUTTON),  # a cell: 8 with 3 px gaps in 488 x 40
    'MenuTextures/Inventory/itemSelect': (58, 40, LIT), 'MenuTextures/Inventory/spaceman': (160, 300, BUTTON),
    'MenuTextures/Inventory/storageSlot': (48, 48, BUTTON),
    # JoinMenu puts these above its list, and the address lines 30 px above them, under the Add button.
    'MenuTextures/Networking/available-crew': (300, 80, PANEL), 'MenuTextures/Networking/mining-zones': (300, 80, PANEL),
    'MenuTextures/Networking/background-with-title-text': (960, 540, PANEL),
    'Objects/Aliens/Alien1/alien-badlands': (256, 256, (150, 90, 60, 255)), 'Objects/Aliens/Alien1/alien-craters': (256, 256, (110, 110, 120, 255)),
    'Objects/Aliens/Alien1/alien-plateaus': (256, 256, (170, 140, 80, 255)), 'Objects/Aliens/Alien1/alien-skyislands': (256, 256, (90, 130, 160, 255)),
    'ParticleSystem/SparkSheet': (480, 32, (255, 220, 150, 255)),  # 15 sprites of 32 x 32 in a row
    'SkySphere/JupiterTextureLarge': (1024, 512, (200, 160, 120, 255)), 'SkySphere/ringTexture': (512, 64, (200, 190, 170, 160)),
    'SkySphere/SkySphere5': (1024, 512, SKY),
    'WorldTextures/BlockGrid_Color_62': (1024, 1024, ROCK),  # 16 x 16 tiles of 64 (TS_ColNormSpec_Un_62.xml)
    'WorldTextures/BlockGrid_UnAligned': (1024, 1024, ROCK), 'WorldTextures/BlockGridNormals_UnAligned': (1024, 1024, (128, 128, 255, 255)),
    'WorldTextures/BlockGrid': (192, 1152, ROCK), 'WorldTextures/BlockGridNormals': (192, 1152, (128, 128, 255, 255)),  # 3 x 18 blocks of 64
    'WorldTextures/GlowCube': (64, 64, (120, 220, 255, 200)), 'WorldTextures/LayeredPlasmaCore': (64, 64, (160, 120, 255, 200)),
    'HUD/HUD_FS_Glass': (1280, 720, CLEAR), 'HUD/Fog': (256, 256, CLEAR), 'HUD/Hot_Bar_Backplate': (512, 80, PANEL),
    'HUD/Actions_Window': (400, 200, PANEL), 'HUD/Health_Battery_O2_Window': (300, 120, PANEL), 'HUD/Item_Dock': (64, 64, PANEL),
    # Drawn over the view's centre: the aimed voxel shows through.
    'HUD/Inner_Rings': (256, 256, (120, 200, 255, 24)), 'HUD/Outter_Rings1': (256, 256, CLEAR),
    'HUD/Outter_Rings2': (256, 256, CLEAR), 'HUD/Reticle_Text_Boxes': (256, 64, CLEAR),
    'HUD/Radiation_Horizontal_Meter': (200, 24, (90, 200, 90, 255)), 'HUD/Radiation_Wave': (200, 40, (90, 200, 90, 255)),
    'HUD/Sine_Wave_Bkd': (220, 60, PANEL), 'HUD/feathered_oval': (300, 120, (40, 52, 70, 120)),
    'HUD/HealthBarColor': (200, 16, (200, 60, 60, 255)), 'HUD/Individual_Meter_Frame': (200, 24, PANEL),
    'HUD/Individual_Meter_Fill': (200, 24, LIT), 'HUD/ekg': (200, 40, (200, 60, 60, 255)), 'HUD/square': (8, 8, WHITE),
    'HUD/vitals-meter-level-left': (8, 16, LIT), 'HUD/vitals-meter-level-middle': (8, 16, LIT),
    'HUD/vitals-meter-level-right': (8, 16, LIT), 'HUD/vitals-meter-level-glow': (8, 16, (200, 230, 255, 160)),
    'HUD/oxygen-critical-large': (400, 60, (220, 60, 60, 255)), 'HUD/battery-critical-2-large': (400, 60, (220, 60, 60, 255)),
    'HUD/observation-mode-large': (400, 60, (220, 200, 60, 255)),
    'Hud/MapArrow': (16, 16, WHITE), 'Hud/MapDot': (8, 8, WHITE), 'Hud/MapRangeRing': (256, 256, (120, 200, 255, 60)),
    'Hud/radar-bkg': (256, 256, PANEL), 'Hud/ventFan-4': (128, 32, ICON),  # 4 frames of 32 x 32
}
# Same size and colour within each group.
for name in ['X_Button', 'Flashlight_active', 'Flashlight_inactive', 'Oxygen_Text', 'Battery_Text', 'Radiation_Text',
             'Radiation_Icon', 'vitals-o2icon', 'vitals-batteryicon', 'vitals-lifeicon']:
    T['HUD/' + name] = (32, 32, ICON)
for name in ['a-next', 'a-observer', 'a-reclaim', 'a-repair', 'a-save', 'a-select', 'b-back', 'b-cancel', 'b-exit', 'back-delete',
             'dpad-cursor', 'lbrb', 'ltrt-centriforge', 'ltrt-containment', 'ltrt-repair', 'ltrt-scroll', 'ltrt-switch', 'x-ban', 'x-delete', 'x-drop', 'x-rename',
             'y-copy', 'y-edit', 'y-info', 'y-kick', 'y-refresh']:
    T['ButtonTextures/' + name] = (96, 32, BUTTON)
for state, colour in [('Up', BUTTON), ('Over', LIT), ('Down', ICON)]:
    for kind in ['button', 'macro', 'material']:
        T['BotScreen/%s%s' % (kind, state)] = (128, 40, colour)
for key in ['m', 'a', 'b', 'l', 'r', 'f', 'u', 'd', 'z', '1', '2', '3', '4', '5', '6', '7', '8'] + ['Macro_' + c for c in 'ABCDEFGH']:
    for state, colour in [('Unselected', BUTTON), ('Selected', LIT), ('Pressed', ICON)]:
        T['BotScreen/%s_%s' % (key, state)] = (48, 48, colour)
for state, colour in [('Off_Unselected', BUTTON), ('Off_Selected', LIT), ('On_Unselected', ICON), ('On_Selected', WHITE)]:
    T['BotScreen/Repeat_Button_' + state] = (48, 48, colour)
for arrow in ['arrow-left', 'arrow-right', 'arrow-up', 'arrow-down']:
    for suffix, colour in [('', BUTTON), ('-selected', LIT), ('-hover', LIT), ('-disabled', PANEL)]:
        T['MenuTextures/%s%s' % (arrow, suffix)] = (32, 32, colour)
T['MenuTextures/x'], T['MenuTextures/x-hover'] = (32, 32, BUTTON), (32, 32, LIT)
for kind in ['friends', 'public']:
    for state, colour in [('inactive', BUTTON), ('hover', LIT), ('active', ICON)]:
        T['MenuTextures/Networking/%s-%s' % (kind, state)] = (128, 40, colour)
for kind in ['create-button', 'repair-text', 'reclaim-text']:
    for state, colour in [('inactive', BUTTON), ('hover', LIT), ('active', ICON)]:
        T['MenuTextures/Crafting/%s-%s' % (kind, state)] = (128, 40, colour)
T['MenuTextures/Crafting/create-button'] = (128, 40, BUTTON)
for i in range(21):
    T['MenuTextures/GroundScanner/Metal_Detector.%d' % i] = (256, 256, PANEL)

SHEETS = ['Textures/MenuTextures/Dialog/Checkbox.png', 'Textures/MenuTextures/Dialog/radiobutton.png']


def png(path, w, h, rgba):
    raw = b''.join(b'\x00' + bytes(rgba) * w for _ in range(h))
    if path in SHEETS:  # 2 x 2 frames: the right column (Selected) has a mark, the bottom row (focus) is lit
        cell = lambda x, y: WHITE if x >= w // 2 and w // 8 <= x % (w // 2) < w * 3 // 8 and h // 8 <= y % (h // 2) < h * 3 // 8 else (LIT if y >= h // 2 else rgba)
        raw = b''.join(b'\x00' + b''.join(bytes(cell(x, y)) for x in range(w)) for y in range(h))
    chunk = lambda t, d: struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d) & 0xffffffff)
    os.makedirs(os.path.dirname(path) or '.', exist_ok=True)
    with open(path, 'wb') as f:
        f.write(b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 6, 0, 0, 0)) +
                chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b''))


def sources():
    return {name: 'Textures/%s.png' % name for name in T}


def main():
    for name, source in sources().items():
        png(source, *T[name])
    # Embedded in the game assembly (SpaceMiner.csproj), read by StaticResources.
    png('background.png', 1280, 720, SKY)
    png('titleScreenCopyright.png', 512, 32, CLEAR)
    lines = ['# Built by make_content.py; see the README for the command.', '/outputDir:../Content', '/intermediateDir:../obj/Content',
             '/platform:DesktopGL', '/profile:Reach', '/compress:True',
             '/reference:../../003_Prilerel/bin/Debug/net10.0/PrilerelTypes.dll', '']
    for font in sorted(glob.glob('Fonts/*.spritefont')) + ['menufont.spritefont']:
        lines += ['#begin ' + font, '/importer:FontDescriptionImporter', '/processor:FontDescriptionProcessor',
                  '/processorParam:PremultiplyAlpha=True', '/processorParam:TextureFormat=Color', '/build:' + font, '']
    for data in sorted(glob.glob('*.xml')):
        lines += ['#begin ' + data, '/importer:XmlImporter', '/processor:PassThroughProcessor', '/build:' + data, '']
    for copy in sorted(glob.glob('WorldTextures/*.xml')):
        lines += ['#begin ' + copy, '/copy:' + copy, '']
    for name, source in sorted(sources().items()):
        lines += ['#begin ' + source, '/importer:TextureImporter', '/processor:TextureProcessor',
                  '/processorParam:ColorKeyEnabled=False', '/processorParam:PremultiplyAlpha=True',
                  '/processorParam:TextureFormat=Color', '/build:%s;%s.png' % (source, name), '']
    with open('Content.mgcb', 'w') as f:
        f.write('\n'.join(lines))


main()
