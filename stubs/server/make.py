#!/usr/bin/env python3
# Builds the generated parts of the sample repository (the stand-in download server's files) from
# the hand-made sources in source/: the .valvilia component zips (META-INF/manifest.xml signed),
# the product and add-on specifications (component manifests with file, size and SHA-256 filled in,
# then signed) and the CDS .package. Signing uses tools/SampleSign.exe (built by make.sh) and the
# sample key tools/sample-signing-key.xml, whose public half is in each ProductVersionList.xml.
import hashlib, os, re, shutil, subprocess, sys, tempfile, zipfile

HERE = os.path.dirname(os.path.abspath(__file__))
SRC = os.path.join(HERE, "source")
KEY = os.path.join(HERE, "tools", "sample-signing-key.xml")
SIGNER = os.path.join(HERE, "obj", "SampleSign.exe")

# component -> folder (relative to the server root) its .valvilia is written to; inner ones first
COMPONENTS = [
    ("SampleRuntime_1.0.0.0_100", "SampleSuite/Components"),
    ("SampleRuntime_1.1.0.0_105", "SampleSuite/Components"),
    ("SampleLibraries_1.0.0.0_100", "SampleSuite/Components"),
    ("SampleToolsCore_1.0.0.0_10", "SampleTools/Components"),
    ("SampleRuntime_1.1.0.0_105", "SampleTools/Components"),  # shared with SampleSuite (same bytes)
    ("SampleAddOnTool_1.0.0.0_1", "SampleSuite/AddOns/SampleAddOn"),
    ("SampleAddOn_1.0.0.0_1", "SampleSuite/AddOns/SampleAddOn"),
]
# container -> the components it holds
CONTAINS = {"SampleAddOn_1.0.0.0_1": ["SampleAddOnTool_1.0.0.0_1"]}
# specification source -> folder, file name there (a product's is "<id>-<version>-<build>.xml": the engine reads its
# label from the file name and matches the build against ProductVersionList.xml)
SPECS = [
    ("SampleSuite-2.0.0-100.xml", "SampleSuite", "SampleSuite-2.0.0-2.0.0.100.xml"),
    ("SampleSuite-2.1.0-105.xml", "SampleSuite", "SampleSuite-2.1.0-2.1.0.105.xml"),
    ("SampleSuite-2.1.0-100.xml", "SampleSuite", "SampleSuite-2.1.0-2.1.0.100.xml"),  # older build of 2.1.0 (Update-Product)
    ("SampleTools-1.0.0-10.xml", "SampleTools", "SampleTools-1.0.0-1.0.0.10.xml"),
    ("SampleAddOn-1.0.0-1.xml", "SampleSuite/AddOns/SampleAddOn", "SampleAddOn-1.0.0-1.xml"),
]
PACKAGES = [("SamplePackage", "CDSPackages/SamplePackage_1.0.0.0.package")]


def sign(*files):
    subprocess.run(["mono", SIGNER, "sign", KEY] + list(files), check=True)


def write_zip(folder, target):
    """Zips folder (entries sorted, fixed dates, so a rebuild gives the same bytes)."""
    os.makedirs(os.path.dirname(target), exist_ok=True)
    entries = []
    for root, _, files in os.walk(folder):
        for name in files:
            path = os.path.join(root, name)
            entries.append((os.path.relpath(path, folder).replace(os.sep, "/"), path))
    with zipfile.ZipFile(target, "w", zipfile.ZIP_DEFLATED) as archive:
        for arcname, path in sorted(entries):
            info = zipfile.ZipInfo(arcname, (1980, 1, 1, 0, 0, 0))
            info.compress_type = zipfile.ZIP_DEFLATED
            info.external_attr = 0o644 << 16
            with open(path, "rb") as f:
                archive.writestr(info, f.read())


def sha256(path):
    with open(path, "rb") as f:
        return hashlib.sha256(f.read()).hexdigest()


def main():
    built = {}

    def manifest(m):
        name, folder = m.group(1), m.group(2)
        folder, _, mode = folder.partition(":")  # {{manifest:name:folder:Shared}} sets this spec's InstallMode
        with open(os.path.join(SRC, "components", name, "META-INF", "manifest.xml"), encoding="utf-8") as f:
            text = re.sub(r"^<\?xml[^>]*\?>\s*", "", f.read()).rstrip()
        text = re.sub(r"\{\{manifest:([^:}]+):([^}]+)\}\}", manifest, text)  # a container names what it holds
        if mode:
            text = re.sub(r"<InstallMode>[^<]*</InstallMode>", "<InstallMode>%s</InstallMode>" % mode, text)
        path = built[name]
        extra = ('  <ValviliaFile file="%s/%s.valvilia" size="%d" />\n  <Sha256>%s</Sha256>\n'
                 % (folder, name, os.path.getsize(path), sha256(path)))
        head, tail = text.rsplit("</ValviliaPackage>", 1)  # the outer package's end (a container holds others)
        text = head + extra + "</ValviliaPackage>" + tail
        return "\n".join("    " + line for line in text.splitlines())

    with tempfile.TemporaryDirectory() as tmp:
        for name, folder in COMPONENTS:
            work = os.path.join(tmp, folder, name)
            shutil.copytree(os.path.join(SRC, "components", name), work)
            for inner in CONTAINS.get(name, []):
                shutil.copy(built[inner], work)
            with open(os.path.join(work, "META-INF", "manifest.xml"), encoding="utf-8") as f:
                text = re.sub(r"\{\{manifest:([^:}]+):([^}]+)\}\}", manifest, f.read())  # a container names what it holds
            with open(os.path.join(work, "META-INF", "manifest.xml"), "w", encoding="utf-8") as f:
                f.write(text)
            sign(os.path.join(work, "META-INF", "manifest.xml"))
            target = os.path.join(HERE, folder, name + ".valvilia")
            write_zip(work, target)
            built[name] = target

    def file(m):
        name, folder = m.group(1), m.group(2)
        return '    <ValviliaFile file="%s/%s.valvilia" size="%d" />' % (folder, name, os.path.getsize(built[name]))

    specs = []
    for spec, folder, name in SPECS:
        with open(os.path.join(SRC, "specs", spec), encoding="utf-8") as f:
            text = f.read()
        text = re.sub(r"\{\{manifest:([^:}]+):([^}]+)\}\}", manifest, text)
        text = re.sub(r"\{\{file:([^:}]+):([^}]+)\}\}", file, text)
        target = os.path.join(HERE, folder, name)
        with open(target, "w", encoding="utf-8") as f:
            f.write(text)
        specs.append(target)
    sign(*specs)

    for name, target in PACKAGES:
        write_zip(os.path.join(SRC, "packages", name), os.path.join(HERE, target))

    print("sample repository built: %d components, %d specifications, %d packages"
          % (len(built), len(specs), len(PACKAGES)))


if __name__ == "__main__":
    sys.exit(main())
