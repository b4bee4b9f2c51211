#!/bin/sh
# Starts the card terminal that the stand-ins libokctlayer.so and libokctl.so reach through PC/SC:
# Debian's pcscd with the vsmartcard virtual reader (vsmartcard-vpcd: readers "Virtual PCD 00 00" and
# "Virtual PCD 00 01") and a virtual ISO 7816 card (vicc, python3-virtualsmartcard) in the first one.
# Runs as root without systemd; does nothing for what already runs. Needs the Debian packages pcscd,
# vsmartcard-vpcd, python3-virtualsmartcard, python3-pycryptodome and pcsc-tools.
set -e
run=${VICC_DIR:-/tmp/virtual-card}
mkdir -p "$run"

if ! pidof pcscd >/dev/null; then
	rm -f /run/pcscd/pcscd.pid /run/pcscd/pcscd.comm	# left by one that was killed
	pcscd
fi
i=0
until pcsc_scan -r 2>/dev/null | grep -q 'Virtual PCD 00 00'; do
	i=$((i + 1)); [ $i -le 50 ] || { echo "pcscd shows no virtual reader" >&2; exit 1; }
	sleep 0.2
done

# Debian installs the package outside python's path, and pycryptodome as Cryptodome, not Crypto.
ln -sfn /usr/lib/python3/dist-packages/Cryptodome "$run/Crypto"
i=0
until pcsc_scan -c -n -t 1 2>/dev/null | grep -A2 'Virtual PCD 00 00' | grep -q 'Card inserted'; do
	i=$((i + 1)); [ $i -le 20 ] || { echo "no virtual card in the reader; see $run/vicc.log" >&2; exit 1; }
	# vicc ends when the reader drops it (as just after an earlier vicc went): start it (again).
	if ! pidof -x vicc >/dev/null; then
		PYTHONPATH=/usr/lib/python3/site-packages/virtualsmartcard:$run nohup /usr/bin/vicc -t iso7816 \
			>>"$run/vicc.log" 2>&1 </dev/null &
	fi
	sleep 0.5
done
echo "virtual card ready in reader 'Virtual PCD 00 00'"
