/* The two C++ member functions of biometricTemplate that SeldeLor.cs imports by their mangled names. */
"?getHeader@biometricTemplate@@QAEXPAEPAK@Z" = templateHeader;
"?getData@biometricTemplate@@QAEXPAEPAK@Z" = templateData;
