#!/bin/sh
# Makes a card for the stand-in of the card's PKCS#11 module (stubs/telvatorpkcs11.c): a SoftHSM2
# token with a label, a PIN and a PUK (the token's SO PIN) in a token store of its own.
#   stubs/make-card.sh STORE [LABEL [PIN [PUK]]]     (defaults: "TelvaTor Card" 1234 12345678)
# It prints the line that points SoftHSM2 (and so the manager and the tests) at the store. Run again
# with the same STORE to put another card in, also while the manager runs; take one out with
#   SOFTHSM2_CONF=STORE/softhsm2.conf softhsm2-util --delete-token --token LABEL
set -e
[ -n "$1" ] || { echo "usage: $0 STORE [LABEL [PIN [PUK]]]" >&2; exit 2; }
mkdir -p "$1/tokens"
store=$(cd "$1" && pwd)
label=${2:-TelvaTor Card} pin=${3:-1234} puk=${4:-12345678}
conf="$store/softhsm2.conf"
[ -f "$conf" ] || printf 'directories.tokendir = %s\nobjectstore.backend = file\nlog.level = ERROR\n' "$store/tokens" > "$conf"
before=$(ls "$store/tokens")
SOFTHSM2_CONF="$conf" softhsm2-util --init-token --free --label "$label" --pin "$pin" --so-pin "$puk" >/dev/null
# The card knows the lengths of the PIN and PUK it was issued with.
for d in "$store"/tokens/*/; do
	case "$before" in *"$(basename "$d")"*) ;; *) printf 'pin_len=%s\npuk_len=%s\n' ${#pin} ${#puk} > "$d/telvator-stub.state" ;; esac
done
echo "export SOFTHSM2_CONF=$conf"
