#!/usr/bin/env bash
# Stand-in for the fund's certificates: makes a CA (named anew each time, so that Mono's trust store
# takes the new one), the stand-in server's certificate for localhost (its CA trusted by Mono
# through cert-sync --user) and, for each LBO given, a client certificate with subject CN=<LBO>,
# put with its key into the current user's My store. The client certificate stands in for the one
# that the real card holds behind its PIN.
# Usage: certs.sh LBO...
set -e
cd "$(dirname "$0")"
mkdir -p certs
cd certs
if [ ! -f ca.pem ]; then
	openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=RFZO stand-in CA $(date +%s)" -keyout ca.key -out ca.pem 2>/dev/null
	openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout server.key -out server.csr 2>/dev/null
	openssl x509 -req -in server.csr -CA ca.pem -CAkey ca.key -CAcreateserial -days 3650 -out server.pem \
		-extfile <(printf 'subjectAltName=DNS:localhost\nextendedKeyUsage=serverAuth') 2>/dev/null
fi
cert-sync --quiet --user ca.pem
for lbo in "$@"; do
	openssl req -newkey rsa:2048 -nodes -subj "/CN=$lbo" -keyout "$lbo.key" -out "$lbo.csr" 2>/dev/null
	openssl x509 -req -in "$lbo.csr" -CA ca.pem -CAkey ca.key -CAcreateserial -days 3650 -out "$lbo.pem" \
		-extfile <(printf 'extendedKeyUsage=clientAuth') 2>/dev/null
	openssl pkcs12 -export -in "$lbo.pem" -inkey "$lbo.key" -passout pass:rfzo -out "$lbo.p12" \
		-keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
	certmgr -list -c My | awk -v subject="CN=$lbo" '$1 == "Subject" { old = ($3 == subject) } $1 == "Unique" && old { print $3 }' \
		| xargs -r -n 1 certmgr -del -c My >/dev/null
	certmgr -add -c -p rfzo My "$lbo.p12" >/dev/null
	certmgr -importKey -p rfzo My "$lbo.p12" >/dev/null
done
