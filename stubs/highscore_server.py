#!/usr/bin/env python3
"""Stand-in for the game's online high-score server (highscores.example/iphone/highscorenew.php).

Usage: highscore_server.py PORT  -- serves on 127.0.0.1:PORT; the game reaches it as its HTTP proxy
(http_proxy=http://127.0.0.1:PORT), so request lines carry the absolute URL (a plain path works too).
Keeps each player's best score in memory, keyed by (id, name); score 0 only fetches. Answers the XML
GameScore parses: <scorelist baserank playerrank> (about 10 entries around the player) and
<topscore baserank="1" playerrank> (the best 10), each <player name score gamesplayed />.
"""
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

WINDOW = 10
scores = {}  # (id, name) -> {"name", "score", "gamesplayed"}


def clean(s):
    # GameScore's XMLParser knows no escapes: no quotes, '=', '<', '>' inside values
    for c, r in (('"', "'"), ('=', '-'), ('<', '('), ('>', ')'), ('\r', ' '), ('\n', ' ')):
        s = s.replace(c, r)
    return s


def to_int(s):
    try:
        return int(s)
    except (TypeError, ValueError):
        return 0


def players(entries):
    return "".join(' <player name="%s" score="%d" gamesplayed="%d" />'
                   % (clean(e["name"]), e["score"], e["gamesplayed"]) for e in entries)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        if not url.path.endswith(".php"):
            self.send_error(404)
            return
        q = {k: v[0] for k, v in parse_qs(url.query, keep_blank_values=True).items()}
        pid, name = q.get("id", ""), q.get("name", "")
        score, played = to_int(q.get("score")), to_int(q.get("gamesplayed"))
        key = (pid, name)
        if score > 0 and name:
            old = scores.get(key)
            if old is None or score > old["score"]:
                scores[key] = {"name": name, "score": score, "gamesplayed": played}
            elif played > old["gamesplayed"]:
                old["gamesplayed"] = played
        ranked = sorted(scores.items(), key=lambda kv: -kv[1]["score"])
        rank = next((i + 1 for i, (k, _) in enumerate(ranked) if k == key), -1)
        base = max(1, min(rank - WINDOW // 2, len(ranked) - WINDOW + 1)) if rank > 0 else 1
        around = [e for _, e in ranked[base - 1:base - 1 + WINDOW]]
        top = [e for _, e in ranked[:WINDOW]]
        body = ('<?xml version="1.0" encoding="UTF-8"?><lists>'
                '<scorelist baserank="%d" playerrank="%d">%s </scorelist>'
                '<topscore baserank="1" playerrank="%d">%s </topscore></lists>'
                % (base, rank, players(around), rank, players(top))).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, fmt, *args):
        sys.stderr.write("highscore_server: " + (fmt % args) + "\n")


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
