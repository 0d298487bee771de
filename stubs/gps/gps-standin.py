#!/usr/bin/env python3
"""Stand-in for the taxi terminal's GPS receiver (a plain test tool, not the real device).

It makes a FIFO named like the receiver's port (default "COM1:") in FOLDER, the working
folder of the terminal, whose default driver (004 SerialDevice/SerialPort) opens the port
name as a file there and reads NMEA lines. Once a second it writes one $GPRMC sentence
(status A, ddmm.mmmm, date ddmmyy in field 9, valid checksum) of a route:

  gps-standin.py FOLDER --route route.txt [--speed KMH]     lines "lat,lon" (decimal degrees),
                                                            driven at KMH, back to the start
  gps-standin.py FOLDER --start 55.7558,37.6173 --heading 90 --speed 40   a straight line
  gps-standin.py FOLDER --speed 0 --route route.txt          one route point per sentence

Sentences written are printed on stdout. With no reader the position goes on moving and
nothing is written; a reader that closes the port and opens it again gets the current
position. The FIFO is removed on exit if this program made it.
"""
import argparse
import datetime
import errno
import math
import os
import signal
import stat
import sys
import time

EARTH_KM = 6371.0


def parse_point(text):
    lat, lon = (float(x) for x in text.replace(';', ',').split(',')[:2])
    return lat, lon


def read_route(path):
    points = []
    with open(path, encoding='utf-8') as f:
        for line in f:
            line = line.split('#', 1)[0].strip()
            if line:
                points.append(parse_point(line))
    if not points:
        sys.exit('no points in ' + path)
    return points


def distance_km(a, b):
    la1, lo1, la2, lo2 = map(math.radians, (a[0], a[1], b[0], b[1]))
    h = math.sin((la2 - la1) / 2) ** 2 + math.cos(la1) * math.cos(la2) * math.sin((lo2 - lo1) / 2) ** 2
    return 2 * EARTH_KM * math.asin(min(1.0, math.sqrt(h)))


def bearing_deg(a, b):
    la1, lo1, la2, lo2 = map(math.radians, (a[0], a[1], b[0], b[1]))
    y = math.sin(lo2 - lo1) * math.cos(la2)
    x = math.cos(la1) * math.sin(la2) - math.sin(la1) * math.cos(la2) * math.cos(lo2 - lo1)
    return (math.degrees(math.atan2(y, x)) + 360) % 360


def move(p, heading, km):
    la, lo, th, d = math.radians(p[0]), math.radians(p[1]), math.radians(heading), km / EARTH_KM
    la2 = math.asin(math.sin(la) * math.cos(d) + math.cos(la) * math.sin(d) * math.cos(th))
    lo2 = lo + math.atan2(math.sin(th) * math.sin(d) * math.cos(la), math.cos(d) - math.sin(la) * math.sin(la2))
    return math.degrees(la2), (math.degrees(lo2) + 540) % 360 - 180


def positions(args):
    """Yields (lat, lon, course) once per tick."""
    step = args.speed * args.interval / 3600.0  # km per tick
    if args.route:
        pts = read_route(args.route)
        if step <= 0 or len(pts) == 1:
            i = 0
            while True:
                a, b = pts[i % len(pts)], pts[(i + 1) % len(pts)]
                yield a[0], a[1], bearing_deg(a, b) if a != b else 0.0
                i += 1
        if pts[-1] != pts[0]:
            pts.append(pts[0])  # drive back to the start and go round again
        seg, pos = 0, pts[0]
        while True:
            left = step
            while True:
                nxt = pts[seg + 1]
                d = distance_km(pos, nxt)
                if d >= left:
                    course = bearing_deg(pos, nxt)
                    pos = move(pos, course, left) if d > 0 else pos
                    break
                left -= d
                pos = nxt
                seg = (seg + 1) % (len(pts) - 1)
            yield pos[0], pos[1], course
    else:
        pos = parse_point(args.start)
        while True:
            yield pos[0], pos[1], args.heading
            pos = move(pos, args.heading, step)


def ddmm(value, degree_digits, hemis):
    v = abs(value)
    deg = int(v)
    minutes = round((v - deg) * 60, 4)
    if minutes >= 60:
        deg, minutes = deg + 1, 0.0
    return '%0*d%07.4f' % (degree_digits, deg, minutes), hemis[0] if value >= 0 else hemis[1]


def rmc(lat, lon, speed_kmh, course, when, talker='GP'):
    la, ns = ddmm(lat, 2, 'NS')
    lo, ew = ddmm(lon, 3, 'EW')
    body = '%sRMC,%s,A,%s,%s,%s,%s,%.1f,%.1f,%s,,,A' % (
        talker, when.strftime('%H%M%S.00'), la, ns, lo, ew, speed_kmh / 1.852, course,
        when.strftime('%d%m%y'))
    cs = 0
    for ch in body.encode('ascii'):
        cs ^= ch
    return '$%s*%02X' % (body, cs)


def main():
    ap = argparse.ArgumentParser(description=__doc__.split('\n')[0])
    ap.add_argument('folder', help="the terminal's working folder, where the port is made")
    ap.add_argument('--port', default='COM1:', help='port name as the terminal opens it (default COM1:)')
    ap.add_argument('--route', help='file of "lat,lon" lines in decimal degrees')
    ap.add_argument('--start', default='55.7558,37.6173', help='start "lat,lon" without --route')
    ap.add_argument('--heading', type=float, default=90.0, help='degrees from north, without --route')
    ap.add_argument('--speed', type=float, default=40.0, help='km/h (0 with --route: a point a sentence)')
    ap.add_argument('--interval', type=float, default=1.0, help='seconds between sentences')
    ap.add_argument('--count', type=int, default=0, help='stop after this many sentences written')
    ap.add_argument('--quiet', action='store_true', help='do not print the sentences')
    args = ap.parse_args()

    path = os.path.join(args.folder, args.port)
    made = False
    if os.path.lexists(path):
        if not stat.S_ISFIFO(os.stat(path).st_mode):
            sys.exit('%s exists and is not a FIFO' % path)
    else:
        os.makedirs(args.folder, exist_ok=True)
        os.mkfifo(path)
        made = True

    def stop(*_):
        raise SystemExit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)

    def say(text):
        if not args.quiet:
            print(text, flush=True)

    say('# GPS stand-in: writing $GPRMC to FIFO %s' % path)
    fd, written, waiting_said = None, 0, False
    next_tick = time.monotonic()
    try:
        for lat, lon, course in positions(args):
            while True:  # wait for the tick, opening the port as soon as a reader is there
                if fd is None:
                    try:
                        fd = os.open(path, os.O_WRONLY | os.O_NONBLOCK)
                        say('# reader connected')
                        waiting_said = False
                    except OSError as e:
                        if e.errno != errno.ENXIO:
                            raise
                        if not waiting_said:
                            say('# waiting for a reader of %s' % path)
                            waiting_said = True
                now = time.monotonic()
                if now >= next_tick:
                    break
                time.sleep(min(0.2, next_tick - now))
            next_tick += args.interval
            if fd is None:
                continue
            line = rmc(lat, lon, args.speed, course, datetime.datetime.utcnow())
            try:
                os.write(fd, (line + '\r\n').encode('ascii'))
            except BlockingIOError:
                say('# reader is not reading; sentence dropped')
                continue
            except BrokenPipeError:
                os.close(fd)
                fd = None
                say('# reader closed the port')
                continue
            say(line)
            written += 1
            if args.count and written >= args.count:
                break
    finally:
        if fd is not None:
            os.close(fd)
        if made:
            os.unlink(path)


if __name__ == '__main__':
    main()
