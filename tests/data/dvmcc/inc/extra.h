persistent long extra[EXTRA];
