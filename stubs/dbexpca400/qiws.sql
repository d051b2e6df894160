-- Stand-in for the iSeries client library, built on SQLite: sample library QIWS (made-up customers), built by the Makefile.
CREATE TABLE QCUSTCDT (
  CUSNUM NUMERIC(6,0) NOT NULL,
  LSTNAM CHAR(8) NOT NULL,
  INIT   CHAR(3) NOT NULL,
  STREET CHAR(13),
  CITY   CHAR(6) NOT NULL,
  STATE  CHAR(2) NOT NULL,
  ZIPCOD NUMERIC(5,0) NOT NULL,
  CDTLMT NUMERIC(4,0) NOT NULL,
  CHGCOD NUMERIC(1,0) NOT NULL,
  BALDUE NUMERIC(6,2) NOT NULL,
  CDTDUE NUMERIC(6,2) NOT NULL,
  PRIMARY KEY (CUSNUM)
);

INSERT INTO QCUSTCDT VALUES
  (204518, 'Halvorsn', 'K E', '41 Birchwood',  'Austin', 'TX', 78704, 1000, 1,  212.50,   0.00),
  (217733, 'Okafor',   'A N', '8 Quarry Ln',   'Dallas', 'TX', 75201, 2500, 2, 1387.20, 125.00),
  (229046, 'Brennan',  'T',   '177 Wren Ct',   'Tyler',  'TX', 75701,  500, 1,    0.00,   0.00),
  (240871, 'Quist',    'M L', '3 Saltmarsh',   'Waco',   'TX', 76701,  700, 3,   96.15,  12.40),
  (263390, 'Marlowe',  'J R', '904 Cinder St', 'Boise',  'ID', 83702,  800, 2,  450.00,  60.25),
  (278115, 'Tanaka',   'S',   NULL,            'Reno',   'NV', 89501, 1200, 1,   33.90,   0.00),
  (291604, 'Ferreira', 'L P', '66 Kettle Rd',  'Salem',  'OR', 97301,  300, 3,  299.99, 100.00),
  (305227, 'Lindqvst', 'E',   '12 Juniper Wy', 'Ogden',  'UT', 84401,  900, 2,    5.75,   0.00),
  (318842, 'Osei',     'B K', '250 Ferry Row', 'Mobile', 'AL', 36602, 1500, 1, 1024.00, 200.00),
  (330518, 'Pruett',   'D A', '7 Lantern Sq',  'Akron',  'OH', 44308,  600, 2,  150.60,   0.00),
  (347961, 'Vasquez',  'R',   '19 Orchard Pl', 'Macon',  'GA', 31201, 2000, 3,  875.35,  42.10),
  (359207, 'Kowalski', 'P J', '5 Millrace Dr', 'Provo',  'UT', 84601,  400, 1,   61.00,   0.00);
