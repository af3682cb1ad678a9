#!/usr/bin/env python3
"""Keeps the project file's list of first-commit files not yet in the build.
The files that README.md names under "First-commit files out of the build" always stay out.

  grow-build.py FILE...   the list becomes every src/ .cs and .xaml file but these (paths under src/)
  grow-build.py --auto    builds with every file, drops from the build each file that has an error,
                          and repeats until the build is green; then writes the list
"""
import os, re, subprocess, sys

root = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
src = os.path.join(root, "src")
proj = os.path.join(src, "torneTec.MeasurementConfiguration.csproj")


def stay_out():
    readme = open(os.path.join(root, "README.md")).read()
    section = readme.split("## First-commit files out of the build")[1].split("\n## ")[0]
    return set(re.findall(r"^- `src/([^`]+)`", section, re.M))


def all_files():
    out = []
    for d, _, fs in os.walk(src):
        if "/obj" in d or "/bin" in d:
            continue
        for f in fs:
            if f.endswith((".cs", ".xaml")):
                out.append(os.path.relpath(os.path.join(d, f), src))
    return sorted(out)


def items(files):
    return "".join(f'    <{"Page" if f.endswith(".xaml") else "Compile"} Remove="{f}" />\n' for f in sorted(files))


def write(excluded):
    out = with_code_behind(all_files(), stay_out())
    text = open(proj).read()
    for marker, files in (("stays out", out), ("not yet built", set(excluded) - out)):
        text = re.sub(r"(<!-- BEGIN %s -->\n).*?(    <!-- END %s -->)" % (marker, marker),
                      lambda m: m.group(1) + items(files) + m.group(2), text, flags=re.S)
    open(proj, "w").write(text)


def with_code_behind(files, excluded):
    # a page and its code-behind go in and out together
    for f in list(excluded):
        if f.endswith(".xaml.cs") and f[:-3] in files:
            excluded.add(f[:-3])
        if f.endswith(".xaml") and f + ".cs" in files:
            excluded.add(f + ".cs")
    return excluded


def error_files():
    r = subprocess.run(["dotnet", "build", proj, "-nologo", "-clp:NoSummary;ErrorsOnly"], capture_output=True, text=True)
    bad = set()
    for line in r.stdout.splitlines():
        m = re.match(r"\s*(/\S+?)\(\d+,\d+\): error", line)
        if m and m.group(1).startswith(src):
            bad.add(os.path.relpath(m.group(1), src))
    if r.returncode and not bad:
        sys.exit(r.stdout[-3000:])
    return bad


files = all_files()
if sys.argv[1:] == ["--auto"]:
    excluded = set()
    while True:
        write(excluded)
        bad = error_files()
        print(f"{len(excluded)} out, {len(bad)} more with errors", flush=True)
        if not bad:
            break
        excluded = with_code_behind(files, excluded | bad)
else:
    keep = set(sys.argv[1:])
    write(with_code_behind(files, {f for f in files if f not in keep}))
