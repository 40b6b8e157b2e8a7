#!/usr/bin/env python3
"""Stand-in for the fund's two web services, answering from register.json (made-up insured persons,
keyed by card ID): KZO (GetInsuranceData) over HTTPS, requiring a client certificate from the
stand-in CA that certs.sh makes, and DOE (GetDateOfExpiry) over HTTP, on the addresses of App.config."""
import datetime
import json
import os
import ssl
import threading
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
CERTS = os.path.join(HERE, "certs")
SOAP = "http://schemas.xmlsoap.org/soap/envelope/"


def envelope(body):
    return f'<s:Envelope xmlns:s="{SOAP}"><s:Body>{body}</s:Body></s:Envelope>'


def status(overena_do):
    """Green while the insurance is validated (today up to "оверена до"), red after it."""
    if datetime.datetime.strptime(overena_do, "%d.%m.%Y.").date() >= datetime.date.today():
        return "Green|Осигурање је оверено до " + overena_do
    return "Red|Овера осигурања је истекла " + overena_do


def get_insurance_data(register, args):
    person = register.get(args.get("cardId"))
    if person is None:
        return '<GetInsuranceDataResponse xmlns="urn:kzo"/>'
    fields = dict(person, status=status(person["overenaDo"]))
    result = "".join(f"<{name}>{escape(value)}</{name}>" for name, value in fields.items())
    return f'<GetInsuranceDataResponse xmlns="urn:kzo"><GetInsuranceDataResult>{result}</GetInsuranceDataResult></GetInsuranceDataResponse>'


def get_date_of_expiry(register, args):
    person = register.get(args.get("cardId"))
    if person is None or person["lbo"] != args.get("lbo"):
        raise LookupError("Картица " + str(args.get("cardId")) + " са ЛБО " + str(args.get("lbo")) + " није у регистру осигураника.")
    return f'<GetDateOfExpiryResponse xmlns="urn:doe"><GetDateOfExpiryResult>{person["overenaDo"]}</GetDateOfExpiryResult></GetDateOfExpiryResponse>'


def handler(operations):
    class Handler(BaseHTTPRequestHandler):
        def do_POST(self):
            with open(os.path.join(HERE, "register.json"), encoding="utf-8") as f:
                register = json.load(f)
            request = ET.fromstring(self.rfile.read(int(self.headers["Content-Length"])))
            call = request.find(f"{{{SOAP}}}Body")[0]
            args = {arg.tag.split("}")[-1]: arg.text for arg in call}
            try:
                code, body = 200, operations[call.tag.split("}")[-1]](register, args)
            except (KeyError, LookupError) as error:
                code, body = 500, f"<s:Fault><faultcode>s:Client</faultcode><faultstring>{escape(str(error))}</faultstring></s:Fault>"
            data = envelope(body).encode("utf-8")
            self.send_response(code)
            self.send_header("Content-Type", "text/xml; charset=utf-8")
            self.send_header("Content-Length", str(len(data)))
            self.end_headers()
            self.wfile.write(data)

    return Handler


def main():
    kzo = ThreadingHTTPServer(("localhost", 18443), handler({"GetInsuranceData": get_insurance_data}))
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(os.path.join(CERTS, "server.pem"), os.path.join(CERTS, "server.key"))
    context.load_verify_locations(os.path.join(CERTS, "ca.pem"))
    context.verify_mode = ssl.CERT_REQUIRED
    kzo.socket = context.wrap_socket(kzo.socket, server_side=True)
    doe = ThreadingHTTPServer(("localhost", 18080), handler({"GetDateOfExpiry": get_date_of_expiry}))
    threading.Thread(target=doe.serve_forever, daemon=True).start()
    kzo.serve_forever()


if __name__ == "__main__":
    main()
