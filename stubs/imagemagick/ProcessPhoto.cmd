#!/bin/sh
# Stand-in for ProcessPhoto.cmd, which Utility.ProcessPhoto runs from the working folder with
# (source, target, width, height): shrinks the photo to fit width x height and strips its metadata,
# with Debian's ImageMagick (convert).
exec convert "$1" -thumbnail "$3x$4>" -strip "$2"
