# Draws the stand-in aerial images of QMR (grass, runway, taxiway, apron) with ImageMagick, each a
# square around the tower as the tower cab display places it: 8 NM half size low res, 2 NM high res.
import math, subprocess, os

TOWER = (40.50281, -100.99604)
RUNWAY = [(-101.00984, 40.50802), (-100.99016, 40.49198)]


def to_px(lon, lat, half_nm, size):
    half = half_nm / 60
    lon_half = half / math.cos(math.radians(TOWER[0]))
    return ((lon - TOWER[1] + lon_half) / (2 * lon_half) * size, (TOWER[0] + half - lat) / (2 * half) * size)


def strip(a, b, width_ft, half_nm, size):
    (x1, y1), (x2, y2) = to_px(*a, half_nm, size), to_px(*b, half_nm, size)
    px_per_ft = size / (2 * half_nm * 6076)
    return f"stroke-width {max(1, width_ft * px_per_ft):.1f} line {x1:.1f},{y1:.1f} {x2:.1f},{y2:.1f}"


def offset(p, d_lon, d_lat):
    return (p[0] + d_lon, p[1] + d_lat)


def make(name, half_nm, size):
    taxi = [offset(p, 0.0016, 0.0016) for p in RUNWAY]
    apron = to_px(TOWER[1] - 0.0015, TOWER[0] + 0.0006, half_nm, size), to_px(TOWER[1] + 0.0015, TOWER[0] - 0.0012, half_nm, size)
    tower = to_px(TOWER[1], TOWER[0], half_nm, size)
    draw = [
        "fill none stroke #8a8a6a " + strip((TOWER[1] - 0.2, TOWER[0] - 0.03), (TOWER[1] + 0.2, TOWER[0] - 0.03), 60, half_nm, size),
        "fill none stroke #8a8a6a " + strip((TOWER[1] + 0.05, TOWER[0] - 0.2), (TOWER[1] + 0.05, TOWER[0] + 0.2), 60, half_nm, size),
        "fill none stroke #9a9a9a " + strip(*taxi, 75, half_nm, size),
        "fill none stroke #707070 " + strip(*RUNWAY, 200, half_nm, size),
        "fill none stroke #ffffff " + strip(*RUNWAY, 10, half_nm, size),
        f"stroke none fill #9a9a9a rectangle {apron[0][0]:.1f},{apron[0][1]:.1f} {apron[1][0]:.1f},{apron[1][1]:.1f}",
        f"fill #c04040 rectangle {tower[0] - 2:.1f},{tower[1] - 2:.1f} {tower[0] + 2:.1f},{tower[1] + 2:.1f}",
    ]
    out = os.path.join(os.path.dirname(os.path.abspath(__file__)), "data", "tower-cab-images", "ZQM", name)
    subprocess.run(["convert", "-size", f"{size}x{size}", "xc:#4a6b30", "-draw", " ".join(draw), "-colors", "16", f"PNG8:{out}"], check=True)


make("QMR-LowRes.png", 8, 512)
make("QMR-HighRes.png", 2, 512)
