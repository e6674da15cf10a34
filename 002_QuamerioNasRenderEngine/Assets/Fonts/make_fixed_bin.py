# Builds Fixed.bin, the bitmap font atlas embedded for every FontType, from Debian's X11 misc-fixed PCF fonts:
# python3 make_fixed_bin.py Fixed.bin. One entry per size 0..20: size, lineHeight, width, height, bitmap
# (width*height bytes), glyph count, glyphs (code, w, h, textureOffset, bearingX, bearingY, advance), Int32 LE.
import gzip, struct, sys

MISC = '/usr/share/fonts/X11/misc/'
BY_HEIGHT = {6: '4x6', 7: '5x7', 8: '5x8', 9: '6x9', 10: '6x10', 12: '6x12', 13: '7x13', 14: '7x14',
             15: '9x15', 18: '9x18', 20: '10x20'}
SMALL = [7, 8, 10, 13, 15, 18]
DEC = [0x25C6, 0x2592, 0x2409, 0x240C, 0x240D, 0x240A, 0x00B0, 0x00B1, 0x2424, 0x240B, 0x2518, 0x2510,
       0x250C, 0x2514, 0x253C, 0x23BA, 0x23BB, 0x2500, 0x23BC, 0x23BD, 0x251C, 0x2524, 0x2534, 0x252C,
       0x2502, 0x2264, 0x2265, 0x03C0, 0x2260, 0x00A3, 0x00B7]

def read_pcf(path):
    d = gzip.open(path).read()
    assert d[:4] == b'\x01fcp'
    n = struct.unpack_from('<i', d, 4)[0]
    tables = {}
    for i in range(n):
        t, fmt, size, off = struct.unpack_from('<iiii', d, 8 + 16 * i)
        tables[t] = off
    def fmt_at(off):
        f = struct.unpack_from('<i', d, off)[0]
        return f, ('>' if f & 4 else '<')
    # accelerators (BDF accelerators preferred)
    off = tables.get(0x100, tables.get(2))
    f, e = fmt_at(off)
    ascent, descent = struct.unpack_from(e + 'ii', d, off + 12)
    # metrics
    off = tables[4]
    f, e = fmt_at(off)
    metrics = []
    if f & 0x100:
        cnt = struct.unpack_from(e + 'h', d, off + 4)[0]
        for i in range(cnt):
            metrics.append([b - 0x80 for b in d[off + 6 + 5 * i: off + 11 + 5 * i]])
    else:
        cnt = struct.unpack_from(e + 'i', d, off + 4)[0]
        for i in range(cnt):
            metrics.append(list(struct.unpack_from(e + 'hhhhh', d, off + 8 + 12 * i)))
    # bitmaps
    off = tables[8]
    f, e = fmt_at(off)
    cnt = struct.unpack_from(e + 'i', d, off + 4)[0]
    offsets = struct.unpack_from(e + '%di' % cnt, d, off + 8)
    base = off + 8 + 4 * cnt + 16
    pad = 1 << (f & 3)
    assert (f >> 4) & 3 == 0 or (f & 4) == (f & 8), 'unsupported bit/byte order'
    msbit = bool(f & 8)
    # encodings
    off = tables[32]
    f, e = fmt_at(off)
    min2, max2, min1, max1, default = struct.unpack_from(e + 'hhhhh', d, off + 4)
    cols = max2 - min2 + 1
    def glyph_index(code):
        b1, b2 = code >> 8, code & 0xFF
        if not (min1 <= b1 <= max1 and min2 <= b2 <= max2):
            return None
        i = struct.unpack_from(e + 'H', d, off + 14 + 2 * ((b1 - min1) * cols + b2 - min2))[0]
        return None if i == 0xFFFF else i
    def glyph(code):
        i = glyph_index(code)
        if i is None:
            return None
        lsb, rsb, width, gasc, gdesc = metrics[i]
        w, h = rsb - lsb, gasc + gdesc
        row = ((w + 7) // 8 + pad - 1) // pad * pad
        pixels = []
        for y in range(h):
            for x in range(w):
                byte = d[base + offsets[i] + y * row + x // 8]
                bit = (byte >> (7 - x % 8)) & 1 if msbit else (byte >> (x % 8)) & 1
                if bit:
                    pixels.append((lsb + x, ascent - gasc + y))
        return width, pixels
    return ascent, descent, glyph

def entry(size, height):
    ascent, descent, glyph = read_pcf(MISC + BY_HEIGHT[height] + '.pcf.gz')
    cell_h = ascent + descent
    codes = [(0, None)] + [(c, DEC[c - 1]) for c in range(1, 32)] + [(c, c) for c in range(32, 127)] + [(c, c) for c in range(160, 256)]
    cells = []
    advance = glyph(ord('0'))[0]
    for code, uni in codes:
        g = glyph(uni) if uni is not None else (advance, [])
        if g is not None:
            cells.append((code, g))
    width = advance * len(cells)
    bitmap = bytearray(width * cell_h)
    out = [struct.pack('<iiii', size, cell_h, width, cell_h)]
    table = [struct.pack('<i', len(cells))]
    for n, (code, (adv, pixels)) in enumerate(cells):
        x0 = n * advance
        for (x, y) in pixels:
            if 0 <= x < advance and 0 <= y < cell_h:
                bitmap[y * width + x0 + x] = 255
        table.append(struct.pack('<7i', code, advance, cell_h, x0, 0, cell_h, advance))
    return b''.join(out) + bytes(bitmap) + b''.join(table)

def height_for(size):
    target = SMALL[size] if size < len(SMALL) else size
    return max(h for h in BY_HEIGHT if h <= max(target, 6))

with open(sys.argv[1], 'wb') as f:
    for size in range(0, 21):
        f.write(entry(size, height_for(size)))
