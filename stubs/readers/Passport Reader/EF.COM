`_0107_6040000\
aucvgklmno