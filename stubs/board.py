#!/usr/bin/env python3
"""Stand-in for the electronic backgammon board on its serial link.

Makes a socat pty pair: the program opens LINK (its port name), this script the other end.
It sends PM datagrams built from 26 point counts and one button for white (T1) and/or black
(T2), and prints each datagram the program sends back (lamps, display rows, beeps).

Commands, one a line on standard input (or from --script FILE):
  start                   the standard backgammon start position
  long                    the long-backgammon start position
  counts N0 ... N25       the 26 point counts
  move FROM TO            one checker from point FROM to point TO
  white BUTTON            press BUTTON on white's side (Ok, Die1..Die6, Doublet, Roll, Take,
  black BUTTON              Double, Pass, Clear, Beaver, Info, Position, or a number)
  wait SECONDS            pause, printing what arrives
  quit
A stack of 6 or more checkers shows as 6 sensors, as the board reads it.
"""
import argparse, os, subprocess, sys, threading, time

BUTTONS = dict(Die1=1, Die2=2, Die3=4, Die4=8, Die5=16, Die6=32, Doublet=64, Roll=128, Take=256,
               Double=512, Pass=1024, Clear=2048, Ok=4096, Beaver=8192, Info=16384, Position=32768)


def start_counts():
    c = [0] * 26
    for i, n in ((1, 2), (12, 5), (17, 3), (19, 5), (24, 2), (13, 5), (8, 3), (6, 5)):
        c[i] = n
    return c


def pm(counts, t1, t2, ident):
    """Point 12-i fills F[i] from bit 12 down, point 13+i from bit 0 up."""
    f = []
    for i in range(13):
        v = 0
        for b in range(min(counts[12 - i], 6)):
            v |= 1 << (12 - b)
        for b in range(min(counts[13 + i], 6)):
            v |= 1 << b
        f.append(v)
    return "\x02PM0,%s,%d,%d,0,%d\x03" % (",".join(map(str, f)), t1, t2, ident)


def show(frame):
    body = frame.strip("\x02\x03\n")
    if body.startswith("LED"):
        return "lamps " + body[3:]
    if body.startswith("B") and body[-1:] in "+-":
        return "beep %s player %s" % ("on" if body.endswith("+") else "off", body[1:-1])
    if body.startswith("P") and len(body) > 3 and body[2] == "D":
        return "display player %s row %s: %s" % (body[1], body[3], body[4:].strip())
    return repr(body)


def reader(port):
    buf = ""
    while True:
        data = os.read(port, 256)
        if not data:
            return
        buf += data.decode("latin-1")
        while "\x03" in buf:
            frame, buf = buf.split("\x03", 1)
            if "\x02" in frame:
                print("<- " + show(frame[frame.index("\x02"):]), flush=True)


def main():
    ap = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    ap.add_argument("--link", default="/tmp/ralvoro-board", help="the program's port name")
    ap.add_argument("--script", help="read commands from this file instead of standard input")
    args = ap.parse_args()
    dev = args.link + ".board"
    socat = subprocess.Popen(["socat", "pty,raw,echo=0,link=" + args.link, "pty,raw,echo=0,link=" + dev])
    for _ in range(50):
        if os.path.exists(dev) and os.path.exists(args.link):
            break
        time.sleep(0.1)
    port = os.open(dev, os.O_RDWR | os.O_NOCTTY)
    threading.Thread(target=reader, args=(port,), daemon=True).start()
    print("board on " + args.link, flush=True)
    counts, ident = start_counts(), 0
    lines = open(args.script) if args.script else sys.stdin
    try:
        for line in lines:
            words = line.split()
            if not words or words[0].startswith("#"):
                continue
            cmd = words[0]
            if cmd == "start":
                counts = start_counts()
            elif cmd == "long":
                counts = [0] * 26
                counts[1] = counts[13] = 15
            elif cmd == "counts":
                counts = [int(w) for w in words[1:27]]
            elif cmd == "move":
                counts[int(words[1])] -= 1
                counts[int(words[2])] += 1
            elif cmd in ("white", "black"):
                b = words[1]
                b = int(b) if b.isdigit() else BUTTONS[b]
                ident += 1
                os.write(port, pm(counts, b if cmd == "white" else 0, b if cmd == "black" else 0, ident).encode("latin-1"))
                print("-> %s %s" % (cmd, words[1]), flush=True)
                time.sleep(0.3)
            elif cmd == "wait":
                time.sleep(float(words[1]))
            elif cmd == "quit":
                break
    finally:
        time.sleep(0.5)
        socat.terminate()


if __name__ == "__main__":
    main()
