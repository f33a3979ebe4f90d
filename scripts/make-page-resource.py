#!/usr/bin/env python3
# Writes the string resource of the generated admin page (ASP.adminvg_aspx) as a Win32 .res file.
# The generated class reads the text after its form with ReadStringResource() (Mono: Win32 resource,
# type id 101, name id 101, in the page's assembly) and writes it in three parts at fixed byte offsets
# and sizes, with GetPostBackEventReference(CancelRef) between them. The source markup holds the three
# parts separated by lines that are exactly SEPARATOR; each part is padded with blanks to its size.
# usage: make-page-resource.py <markup.html> <out.res>
import struct
import sys

SEPARATOR = "<!--@@ __doPostBack('CancelRef','') @@-->"
# (offset, size, ascii only) of WriteUTF8ResourceString(__w, offset, size, fAsciiOnly) in adminvg.aspx.cs
PARTS = [(0, 208604, True), (208604, 6257, True), (214861, 172707, False)]


def res_entry(type_id, name_id, data):
    header = struct.pack("<II", len(data), 32)
    header += struct.pack("<HHHH", 0xFFFF, type_id, 0xFFFF, name_id)
    header += struct.pack("<IHHII", 0, 0x1030 if data else 0, 0, 0, 0)
    return header + data + b"\0" * (-len(data) % 4)


def main():
    src, out = sys.argv[1], sys.argv[2]
    lines = open(src, encoding="utf-8").read().split("\n")
    parts, cur = [], []
    for line in lines:
        if line.strip() == SEPARATOR:
            parts.append("\n".join(cur))
            cur = []
        else:
            cur.append(line)
    parts.append("\n".join(cur))
    if len(parts) != len(PARTS):
        sys.exit("%s: %d parts found, %d expected (separator line: %s)" % (src, len(parts), len(PARTS), SEPARATOR))
    text = b""
    for i, (part, (offset, size, ascii_only)) in enumerate(zip(parts, PARTS)):
        data = part.encode("utf-8")
        if ascii_only and any(b > 127 for b in data):
            sys.exit("%s: part %d must be ASCII only" % (src, i))
        if len(data) > size:
            sys.exit("%s: part %d is %d bytes, its place holds %d" % (src, i, len(data), size))
        assert len(text) == offset
        text += data + b" " * (size - len(data))
    with open(out, "wb") as f:
        f.write(res_entry(0, 0, b""))
        f.write(res_entry(101, 101, text))
    print("%s: %d bytes of page text (parts %s) -> %s" % (src, len(text), ", ".join(str(len(p.encode("utf-8"))) for p in parts), out))


if __name__ == "__main__":
    main()
