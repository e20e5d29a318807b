#!/usr/bin/env bash
# Makes a signed test update package for the stand-in update server (a plain folder served over HTTP).
# usage: stubs/Updater/make-package.sh <folder-to-pack> <version> <out-folder> [base-url] [rid]
#   base-url defaults to http://127.0.0.1:8091/ , rid to this machine's (linux-x64, linux-arm64, ...).
# Writes into <out-folder> (the folder to serve): package-<version>.zip and manifest.json (the 002
# UpdateManifestDto shape). The key pair update-key.pem / update-key.pub.pem goes into <out-folder>.keys/
# (made once, reused on later runs), outside the served folder.
# The zip's SHA-256 goes into the manifest; the signature is RSA-PSS/SHA-256 over the 32 raw hash bytes,
# as Sha256FileVerifier checks it. Prints the public key for that run's settings (update.publicKeyPem).
set -euo pipefail
src=$1; version=$2; out=$3; base=${4:-http://127.0.0.1:8091/}; rid=${5:-}
if [ -z "$rid" ]; then
  case $(uname -s) in Linux) os=linux;; Darwin) os=osx;; *) os=win;; esac
  case $(uname -m) in aarch64|arm64) arch=arm64;; i?86) arch=x86;; *) arch=x64;; esac
  rid=$os-$arch
fi
mkdir -p "$out"; out=$(cd "$out" && pwd); src=$(cd "$src" && pwd); keys=$out.keys; mkdir -p "$keys"
key=$keys/update-key.pem; pub=$keys/update-key.pub.pem; zip=$out/package-$version.zip
[ -f "$key" ] || openssl genpkey -algorithm RSA -pkeyopt rsa_keygen_bits:2048 -out "$key" 2>/dev/null
openssl pkey -in "$key" -pubout -out "$pub"

rm -f "$zip"
python3 - "$src" "$zip" <<'PY'
import os, sys, zipfile
src, dst = sys.argv[1], sys.argv[2]
with zipfile.ZipFile(dst, "w", zipfile.ZIP_DEFLATED) as z:
    for root, _, files in os.walk(src):
        for f in files:
            p = os.path.join(root, f)
            z.write(p, os.path.relpath(p, src))
PY

openssl dgst -sha256 -binary "$zip" > "$keys/hash.bin"
sha=$(sha256sum "$zip" | cut -d' ' -f1)
sig=$(openssl dgst -sha256 -sign "$key" -sigopt rsa_padding_mode:pss -sigopt rsa_pss_saltlen:digest "$keys/hash.bin" | base64 -w0)
rm -f "$keys/hash.bin"
size=$(stat -c %s "$zip")

python3 - "$out/manifest.json" "$version" "$rid" "${base%/}/$(basename "$zip")" "$sha" "$size" "$sig" <<'PY'
import json, sys, datetime
path, version, rid, url, sha, size, sig = sys.argv[1:]
manifest = {"schema": 1, "latest": {"version": version,
            "released": datetime.datetime.now(datetime.timezone.utc).isoformat(),
            "notes": None,
            "platforms": {rid: {"url": url, "sha256": sha, "size": int(size), "signature": sig}}},
            "history": []}
json.dump(manifest, open(path, "w"), indent=2)
PY

echo "wrote $zip and $out/manifest.json (rid $rid, sha256 $sha)"
echo "settings.json, section \"update\", for this run only:"
echo "  \"manifestUrl\": \"${base%/}/manifest.json\","
echo "  \"publicKeyPem\": $(python3 -c 'import json,sys; print(json.dumps(open(sys.argv[1]).read()))' "$pub")"
