#!/usr/bin/env python3
"""Makes the sample cards in stubs/readers (one passport, one driving licence, as their chips store
them) and the certificates stubs/csca.cer and stubs/ds.cer that signed the passport's EF.SOD.
Specimen values only. Needs openssl and cjpeg (Debian: libjpeg-turbo-progs). Run it in stubs/."""
import hashlib, os, subprocess, tempfile


def tlv(tag, *parts):
    v = b''.join(p.encode() if isinstance(p, str) else p for p in parts)
    n = len(v)
    size = bytes([n]) if n < 0x80 else bytes([0x81, n]) if n < 0x100 else bytes([0x82, n >> 8, n & 0xFF])
    return tag.to_bytes(2 if tag > 0xFF else 1, 'big') + size + v


def jpeg(w, h, shade):
    pixels = bytes((x * 255 // w + shade) % 256 if c == 0 else (y * 255 // h) % 256
                   for y in range(h) for x in range(w) for c in range(3))
    return subprocess.run(['cjpeg', '-quality', '50'], input=b'P6 %d %d 255\n' % (w, h) + pixels,
                          capture_output=True, check=True).stdout


def face(image, points):
    # ISO/IEC 19794-5: general header, facial information, feature points, image information, image
    facial = (20 + 8 * points + 12 + len(image)).to_bytes(4, 'big') + points.to_bytes(2, 'big') + bytes(14)
    features = b''.join(bytes([1, 0x51, 0, 8 + i, 0, 10, 0, 0]) for i in range(points))
    info = bytes([1, 0, 0, 16, 0, 20, 1, 2, 0, 0, 0, 0])
    record = facial + features + info + image
    return b'FAC\x00010\x00' + (14 + len(record)).to_bytes(4, 'big') + b'\x00\x01' + record


def template(kind, subtype, data, owner_type):
    header = tlv(0x80, b'\x01\x01') + tlv(0x81, bytes([kind]))
    if subtype:
        header += tlv(0x82, bytes([subtype]))
    header += tlv(0x87, b'\x01\x01') + tlv(0x88, owner_type)
    return tlv(0x7F60, tlv(0xA1, header), tlv(0x5F2E, data))


def templates(tag, *items):
    return tlv(tag, tlv(0x7F61, tlv(0x02, bytes([len(items)])), *items))


def openssl(*args):
    subprocess.run(['openssl', *args], check=True, capture_output=True)


def write(folder, files):
    os.makedirs(folder, exist_ok=True)
    for name, data in files.items():
        with open(os.path.join(folder, name), 'wb') as f:
            f.write(data)


tmp = tempfile.mkdtemp()
t = lambda name: os.path.join(tmp, name)
with open(t('ca.cnf'), 'w') as f:
    f.write('[req]\ndistinguished_name=dn\n[dn]\n'
            '[csca]\nbasicConstraints=critical,CA:TRUE\nkeyUsage=critical,keyCertSign,cRLSign\nsubjectKeyIdentifier=hash\n'
            '[ds]\nkeyUsage=critical,digitalSignature\nsubjectKeyIdentifier=hash\nauthorityKeyIdentifier=keyid\n')
for name in ('csca', 'ds', 'aa'):
    openssl('genpkey', '-algorithm', 'EC', '-pkeyopt', 'ec_paramgen_curve:P-256', '-out', t(name + '.key'))
openssl('req', '-x509', '-config', t('ca.cnf'), '-extensions', 'csca', '-key', t('csca.key'), '-days', '36500',
        '-subj', '/C=UT/O=Utopia/CN=Utopia CSCA specimen', '-out', t('csca.pem'))
openssl('req', '-x509', '-config', t('ca.cnf'), '-extensions', 'ds', '-key', t('ds.key'), '-days', '36500',
        '-CA', t('csca.pem'), '-CAkey', t('csca.key'), '-subj', '/C=UT/O=Utopia/CN=Utopia DS specimen', '-out', t('ds.pem'))
openssl('x509', '-in', t('csca.pem'), '-outform', 'DER', '-out', 'csca.cer')
openssl('x509', '-in', t('ds.pem'), '-outform', 'DER', '-out', 'ds.cer')
openssl('pkey', '-in', t('aa.key'), '-pubout', '-outform', 'DER', '-out', t('aa.der'))

mrz = 'P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<' + 'L898902C36UTO7408122F1204159ZE184226B<<<<<10'
groups = {
    1: tlv(0x61, tlv(0x5F1F, mrz)),
    2: templates(0x75, template(0x02, 0, face(jpeg(16, 20, 0), 1), b'\x00\x08')),
    3: templates(0x63, template(0x08, 0x05, b'FIR\x00010\x00right thumb', b'\x00\x07'),
                 template(0x08, 0x0A, b'FIR\x00010\x00left pointer finger', b'\x00\x07')),
    4: templates(0x76, template(0x10, 0x01, b'IIR\x00010\x00right iris', b'\x00\x09')),
    7: tlv(0x67, tlv(0x02, b'\x01'), tlv(0x5F43, jpeg(24, 8, 90))),
    11: tlv(0x6B, tlv(0x5C, bytes.fromhex('5F0E5F105F2B5F115F425F125F13')), tlv(0x5F0E, 'ERIKSSON<<ANNA<MARIA'),
            tlv(0x5F10, 'UT123456789'), tlv(0x5F2B, '19740812'), tlv(0x5F11, 'ZENITH<UTOPIA'),
            tlv(0x5F42, '1 MAIN STREET<ZENITH<UTOPIA'), tlv(0x5F12, '+99 123 4567'), tlv(0x5F13, 'Ingénieure')),
    12: tlv(0x6C, tlv(0x5C, bytes.fromhex('5F195F26')), tlv(0x5F19, 'UTOPIA PASSPORT OFFICE'), tlv(0x5F26, '20020415')),
    13: tlv(0x6D, 'SPECIMEN - NOT A VALID DOCUMENT'),
    14: tlv(0x6E, tlv(0x31, tlv(0x30, tlv(0x06, bytes.fromhex('04007F00070202030201')), tlv(0x02, b'\x01')))),
    15: tlv(0x6F, open(t('aa.der'), 'rb').read()),
}
sha256 = tlv(0x30, tlv(0x06, bytes.fromhex('608648016503040201')))
hashes = tlv(0x30, *(tlv(0x30, tlv(0x02, bytes([n])), tlv(0x04, hashlib.sha256(dg).digest())) for n, dg in groups.items()))
with open(t('lso.der'), 'wb') as f:
    f.write(tlv(0x30, tlv(0x02, b'\x00'), sha256, hashes))
openssl('cms', '-sign', '-binary', '-nodetach', '-nosmimecap', '-md', 'sha256', '-econtent_type', '2.23.136.1.1.1',
        '-signer', t('ds.pem'), '-inkey', t('ds.key'), '-in', t('lso.der'), '-outform', 'DER', '-out', t('sod.der'))
write('readers/Passport Reader', {
    **{'DG%d' % n: dg for n, dg in groups.items()},
    'EF.COM': tlv(0x60, tlv(0x5F01, '0107'), tlv(0x5F36, '040000'), tlv(0x5C, bytes.fromhex('61756376676B6C6D6E6F'))),
    'EF.SOD': tlv(0x77, open(t('sod.der'), 'rb').read()),
    'antenna': bytes.fromhex('019000'),
})

bcd = bytes.fromhex
write('readers/Licence Reader', {
    'DG1': tlv(0x61, tlv(0x5F03, 'UTO'), tlv(0x5F04, 'SPECIMEN'), tlv(0x5F05, 'ANNA MARIA'), tlv(0x5F06, bcd('19740812')),
               tlv(0x5F07, 'ZENITH'), tlv(0x5F0A, bcd('20150601')), tlv(0x5F0B, bcd('20350531')),
               tlv(0x5F0C, 'UTOPIA TRANSPORT OFFICE'), tlv(0x5F0E, 'UTO-DL-0123456'),
               tlv(0x7F63, tlv(0x02, b'\x02'),
                   tlv(0x87, b'B;' + bcd('20150601') + b';' + bcd('20350531') + b';;;;'),
                   tlv(0x87, b'C1;' + bcd('20180301') + b';' + bcd('20280228') + b';' + bcd('79') + b';<=;' + bcd('3500') + b';'))),
    'DG6': templates(0x75, template(0x02, 0, face(jpeg(16, 20, 128), 0), b'\x00\x08')),
})
