#!/usr/bin/env python3
# Builds the book zips of the sample help source (stand-in for the help server, see HelpBrick-sitemap.xml):
# each folder source/<Product>/<Version>/<lang>/<Book>/ becomes <Product>/<Version>/<lang>/<Book>.zip, with entries
# relative to the product folder ("<Version>/<lang>/<Book>/..."), as the help brick extracts them below the product.
import os, zipfile

HERE = os.path.dirname(os.path.abspath(__file__))
SRC = os.path.join(HERE, "source")

for product in sorted(os.listdir(SRC)):
    for version in sorted(os.listdir(os.path.join(SRC, product))):
        for lang in sorted(os.listdir(os.path.join(SRC, product, version))):
            for book in sorted(os.listdir(os.path.join(SRC, product, version, lang))):
                folder = os.path.join(SRC, product, version, lang, book)
                target = os.path.join(HERE, product, version, lang, book + ".zip")
                os.makedirs(os.path.dirname(target), exist_ok=True)
                with zipfile.ZipFile(target, "w", zipfile.ZIP_DEFLATED) as z:
                    for name in sorted(os.listdir(folder)):
                        info = zipfile.ZipInfo("/".join([version, lang, book, name]), (2020, 1, 1, 0, 0, 0))
                        info.compress_type = zipfile.ZIP_DEFLATED
                        with open(os.path.join(folder, name), "rb") as f:
                            z.writestr(info, f.read())
                print(target)
