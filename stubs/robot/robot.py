#!/usr/bin/env python3
"""Stand-in for the 24-channel robot on its serial line (the real device is not here).

It opens a pseudo-terminal, links its slave side at PORT, and answers the frames that
RMC2/src/RK01SC.cs sends: ACK 0x06, NAK 0x15 for a frame whose checksum (sum of the bytes
between the first and the last, & 0x7F) is wrong. It keeps what it is sent (current position,
home, trims, 40 motions of up to 40 poses, 4 scenarios of up to 200 motions) and answers reads
from that. The state is kept in PORT.state, one "name values..." line each; a state file that is
there at the start is loaded, so "firmware 1 2 0" in it makes the robot answer another version,
and "nak 252 250" makes it refuse those commands: NAK in place of ACK, nothing changed.

usage: robot.py PORT
"""
import copy
import os
import pty
import sys
import tty

ACK, NAK = 0x06, 0x15
# command byte -> frame length
LENGTH = {228: 1, 229: 1, 253: 27, 252: 1, 251: 1, 250: 1, 249: 29, 248: 4, 247: 4, 246: 3,
          245: 5, 244: 4, 243: 4, 242: 3, 233: 26, 232: 1, 239: 3, 238: 3}


def load(path):
    state = {"firmware": [1, 1, 0], "pos": [90] * 20 + [0] * 4, "home": [90] * 20 + [0] * 4,
             "trim": [20] * 24, "motcount": [0] * 40, "scencount": [0] * 4}
    for s in range(4):
        state["scen.%d" % s] = [0] * 200
    if os.path.exists(path):
        with open(path) as f:
            for line in f:
                name, *values = line.split()
                state[name] = [int(v) for v in values]
    return state


def save(state, path):
    with open(path + ".tmp", "w") as f:
        for name, values in state.items():
            f.write(name + " " + " ".join(map(str, values)) + "\n")
    os.replace(path + ".tmp", path)


def pose(state, mot, index):
    return state.get("mot.%d.%d" % (mot, index), [0] + [90] * 20 + [0] * 4)


def play_motion(state, mot):
    # gain poses (speed 10 and 11) set gains, not angles: the last plain pose is where it stops
    for index in range(state["motcount"][mot]):
        p = pose(state, mot, index)
        if p[0] not in (10, 11):
            state["pos"] = p[1:]


def answer(state, f):
    """Returns the reply bytes for one whole frame f."""
    cmd = f[0]
    if cmd == 228:
        return [ACK]
    if cmd == 229:
        return [ACK] + state["firmware"] + [sum(state["firmware"]) & 0x7F]
    if cmd == 253:
        state["pos"] = list(f[2:26])
    elif cmd in (252, 250, 232):
        data = state[{252: "pos", 250: "home", 232: "trim"}[cmd]]
        return [ACK] + data + [sum(data) & 0x7F]
    elif cmd == 251:
        state["home"] = list(state["pos"])
    elif cmd == 249:
        state["mot.%d.%d" % (f[1], f[2])] = list(f[3:28])
    elif cmd == 248:
        data = pose(state, f[1], f[2])
        return [ACK] + data + [sum(data) & 0x7F]
    elif cmd == 247:
        state["motcount"][f[1]] = f[2]
    elif cmd in (246, 242):
        count = state["motcount" if cmd == 246 else "scencount"][f[1]]
        return [ACK, count, count & 0x7F]
    elif cmd == 245:
        state["scen.%d" % f[1]][f[2]] = f[3]
    elif cmd == 244:
        mot = state["scen.%d" % f[1]][f[2]]
        return [ACK, mot, mot & 0x7F]
    elif cmd == 243:
        state["scencount"][f[1]] = f[2]
    elif cmd == 233:
        state["trim"] = list(f[1:25])
    elif cmd == 239:
        play_motion(state, f[1])
    elif cmd == 238:
        for mot in state["scen.%d" % f[1]][:state["scencount"][f[1]]]:
            play_motion(state, mot)
    return [ACK]


def main(port):
    path = port + ".state"
    state = load(path)
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(port):
        os.remove(port)
    os.symlink(os.ttyname(slave), port)
    save(state, path)
    buf = b""
    while True:
        buf += os.read(master, 256)
        while buf:
            if buf[0] not in LENGTH:
                buf = buf[1:]
                continue
            n = LENGTH[buf[0]]
            if len(buf) < n:
                break
            frame, buf = buf[:n], buf[n:]
            if n > 1 and sum(frame[1:-1]) & 0x7F != frame[-1]:
                os.write(master, bytes([NAK]))
                continue
            if frame[0] in state.get("nak", []):
                os.write(master, bytes([NAK] + answer(copy.deepcopy(state), frame)[1:]))
                continue
            os.write(master, bytes(answer(state, frame)))
            save(state, path)


if __name__ == "__main__":
    main(sys.argv[1])
