#!/bin/sh
# Stand-in for the user's web browser (the BROWSER setting of the HTTP sign-in): opens the
# address as a signed-in browser would, following every redirect.
exec curl -sSL -o /dev/null "$1"
